/*
 * Declares an empty result type that has only a parameterless constructor.
 */
using CALNELIA.AppMs.Entity;

namespace CALNELIA.AppMs.SingleApp.Vos
{
    /// <summary>
    /// 素材结果
    /// </summary>
    public class MaterialSaveVO
    {        
        public MaterialSaveVO()
        {
        }
    }
}
