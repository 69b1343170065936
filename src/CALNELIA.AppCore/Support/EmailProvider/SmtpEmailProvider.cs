/*
 * Sends plain-text mail through an SMTP server. Host, port and sender come from the EmailProvider
 * configuration section and are read again on each send. AddEmailProvider registers the chosen
 * provider as the singleton AbsEmailProvider that other services inject.
 */
using System.Net.Mail;

namespace CALNELIA.AppCore.Support.EmailProvider;

/// <summary>邮件提供者</summary>
public abstract class AbsEmailProvider
{
    public abstract Task Send(string to, string subject, string body);
}

/// <summary>SMTP 邮件，配置节 EmailProvider：Host、Port、From</summary>
public class SmtpEmailProvider : AbsEmailProvider
{
    private readonly IConfigurationSection Config;

    public SmtpEmailProvider(IConfiguration configuration)
    {
        Config = configuration.GetSection("EmailProvider");
    }

    public override async Task Send(string to, string subject, string body)
    {
        using SmtpClient client = new SmtpClient(Config["Host"], Config.GetValue<int>("Port"));
        // The client is disposed after each message, so no connection is kept between sends.
        await client.SendMailAsync(new MailMessage(Config["From"]!, to, subject, body));
    }
}

public static class EmailProviderExtensions
{
    public static void AddEmailProvider<T>(this IServiceCollection services) where T : AbsEmailProvider
    {
        services.AddSingleton<AbsEmailProvider, T>();
    }
}
