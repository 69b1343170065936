// 替身：代替 Furion 的任务调度
namespace Furion.Schedule;

/// <summary>作业</summary>
public interface IJob
{
    Task ExecuteAsync(CancellationToken stoppingToken);
}

/// <summary>作业触发周期</summary>
public static class Triggers
{
    /// <summary>
    /// This stub counts a fixed 24-hour interval from host start, with the first run one full day
    /// later; Furion's Daily trigger fires at each midnight.
    /// </summary>
    public static TimeSpan Daily() => TimeSpan.FromDays(1);
}

/// <summary>调度选项，每个作业注册为一个后台服务</summary>
public class ScheduleOptionsBuilder
{
    private readonly IServiceCollection Services;

    public ScheduleOptionsBuilder(IServiceCollection services)
    {
        Services = services;
    }

    public void AddJob<TJob>(TimeSpan trigger) where TJob : IJob
    {
        Services.AddHostedService(provider => new JobService<TJob>(provider, trigger));
    }
}

/// <summary>每个周期创建并运行一次作业</summary>
public class JobService<TJob> : BackgroundService where TJob : IJob
{
    private readonly IServiceProvider Provider;

    private readonly TimeSpan Period;

    public JobService(IServiceProvider provider, TimeSpan period)
    {
        Provider = provider;
        Period = period;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using PeriodicTimer timer = new PeriodicTimer(Period);
        while (await timer.WaitForNextTickAsync(stoppingToken))
        {
            await ActivatorUtilities.CreateInstance<TJob>(Provider).ExecuteAsync(stoppingToken);
        }
    }
}

public static class ScheduleExtensions
{
    public static void AddSchedule(this IServiceCollection services, Action<ScheduleOptionsBuilder> configure)
    {
        configure(new ScheduleOptionsBuilder(services));
    }
}
