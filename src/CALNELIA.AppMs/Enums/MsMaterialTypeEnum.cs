/*
 * Kinds of material, used by Material.Type.
 */
namespace CALNELIA.AppMs.Enums;

/// <summary>素材类型</summary>
public enum MsMaterialTypeEnum
{
    图片,
    视频,
    音频,
    文档,
    其他
}
