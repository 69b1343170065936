// 替身：代替 Furion 的可配置选项
namespace Microsoft.Extensions.DependencyInjection;

/// <summary>把选项类绑定到同名（去掉 Options）的配置节</summary>
public static class ConfigurableOptionsExtensions
{
    public static void AddConfigurableOptions<T>(this IServiceCollection services) where T : class
    {
        services.AddOptions<T>().BindConfiguration(typeof(T).Name.Replace("Options", ""));
    }
}
