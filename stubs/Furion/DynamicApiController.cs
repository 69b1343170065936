// 替身：代替 Furion 的动态 API 控制器
using System.ComponentModel;
using System.Text.RegularExpressions;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace Furion.DynamicApiController;

/// <summary>动态 API 控制器</summary>
public interface IDynamicApiController
{
}

/// <summary>API 文档分组（此处无作用）</summary>
public class ApiDescriptionSettingsAttribute : Attribute
{
    /// <summary>
    /// Furion uses these groups to place endpoints in Swagger document groups; this stub ignores
    /// them.
    /// </summary>
    public ApiDescriptionSettingsAttribute(params string[] groups)
    {
    }

    public int Order { get; set; }
}

/// <summary>给动态 API 控制器的动作加上路由和请求体绑定</summary>
public class DynamicApiConvention : IApplicationModelConvention
{
    public void Apply(ApplicationModel application)
    {
        foreach (ControllerModel controller in application.Controllers.Where(c => typeof(IDynamicApiController).IsAssignableFrom(c.ControllerType)))
        {
            foreach (ActionModel action in controller.Actions)
            {
                foreach (SelectorModel selector in action.Selectors)
                {
                    string template = selector.AttributeRouteModel?.Template ?? Kebab(action.ActionName);
                    selector.AttributeRouteModel = new AttributeRouteModel(new RouteAttribute($"api/{Kebab(controller.ControllerName)}/{template}"));
                }
                foreach (ParameterModel parameter in action.Parameters.Where(p => p.BindingInfo?.BindingSource == null && p.ParameterType != typeof(IFormFile)
                    && !TypeDescriptor.GetConverter(p.ParameterType).CanConvertFrom(typeof(string))))
                {
                    parameter.BindingInfo = new BindingInfo() { BindingSource = BindingSource.Body };
                }
            }
        }
    }

    private static string Kebab(string name) => Regex.Replace(name, "(?<!^)([A-Z])", "-$1").ToLower();
}

/// <summary>模型验证失败时抛出第一条错误</summary>
public class ModelStateFilter : ActionFilterAttribute
{
    public override void OnActionExecuting(ActionExecutingContext context)
    {
        if (!context.ModelState.IsValid)
        {
            throw Oops.Bah(context.ModelState.Values.SelectMany(v => v.Errors).First().ErrorMessage);
        }
    }
}

public static class DynamicApiControllerExtensions
{
    public static IMvcBuilder AddDynamicApiControllers(this IMvcBuilder builder) => builder.AddMvcOptions(options =>
    {
        options.Conventions.Add(new DynamicApiConvention());
        options.Filters.Add(new ModelStateFilter());
    });
}
