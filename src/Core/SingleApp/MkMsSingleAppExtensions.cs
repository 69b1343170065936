/*
 * Wires the management system into an ASP.NET Core app. AddMKMsSingleApp registers options, the
 * SMTP email provider, a daily LogClear job, the service implementations and the member delete
 * filter. UseMKMsSingleApp adds the IP access-control middleware to the request pipeline. The Add
 * method must run during service setup so that the services injected by the controllers and
 * filters exist.
 */
using Furion.Schedule;
using CALNELIA.AppCore.Dataview.Extras;
using CALNELIA.AppCore.Support.EmailProvider;
using CALNELIA.AppMs.Services;
using CALNELIA.AppMs.Middlewares;
using CALNELIA.AppMs.Jobs;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using CALNELIA.AppMs.SingleApp.Filters;

namespace CALNELIA.AppMs.SingleApp
{
    public static class MkMsSingleAppExtensions
    {
        /// <summary>
        /// 添加MK应用管理系统
        /// </summary>
        /// <param name="services"></param>
        public static void AddMKMsSingleApp( this IServiceCollection services)
        {
            // Binds MsAppOptions from configuration.
            services.AddConfigurableOptions<MsAppOptions>();

            // 添加邮件提供者
            services.AddEmailProvider<SmtpEmailProvider>();

            // 添加任务调度
            services.AddSchedule(options => {
                // Triggers.Daily schedules LogClear to run once a day.
                options.AddJob<LogClear>(Triggers.Daily());
            });

            // 添加服务类
            services.AddSingleton<IIpAccessControlService, IpAccessControlServiceImpl>();   // Ip访问控制
            services.AddSingleton<ILoginLogService, LoginLogServiceImpl>();                 // 登录日志
            services.AddSingleton<ILoginService, LoginServiceImpl>();                       // 登录
            services.AddSingleton<IMsMemberService, MsMemberServiceImpl>();                 // 成员
            services.AddSingleton<IOperateLogService, OperateLogServiceImpl>();             // 操作日志

            // 添加数据视图扩展过滤器
            services.AddMkDvFilter<MsMemberDvDeleteFilter>();

        }

        /// <summary>
        /// 启用MK应用管理系统
        /// </summary>
        /// <param name="builder"></param>
        public static void UseMKMsSingleApp(this IApplicationBuilder builder)
        {
            
            // 启用ip访问控制
            builder.UseIpAccessControlMiddleware();
        }
    }
}
