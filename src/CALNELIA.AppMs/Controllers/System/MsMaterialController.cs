/*
 * Uploads files as material records. Upload first rejects files whose extension the storage
 * provider disallows. It then fills a missing description with the file name and a missing type
 * from the extension lists. Next it stores the file under a fresh name and saves a Material row
 * pointing at the stored access path. The new id and path go back to the caller, while other
 * material operations come from the inherited data-view controller.
 */
using CALNELIA.AppCore.Dataview;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Furion.DynamicApiController;
using CALNELIA.AppMs.Services;
using System.Diagnostics.CodeAnalysis;
using CALNELIA.AppMs.Entity;
using CALNELIA.AppMs.Dataviews;
using CALNELIA.AppMs.Enums;
using CALNELIA.AppMs.Filters;
using CALNELIA.AppCore.Support.StorageProvider;
using CALNELIA.AppCore.Request;
using System.IO;
using Microsoft.AspNetCore.Http;

namespace CALNELIA.AppMs.SingleApp.Controllers
{
    /// <summary>
    /// 素材保存结果
    /// </summary>
    public class MaterialSaveResult
    {
        public long? Id;
        public string Path = string.Empty;
    }


    [MsOperate("素材")]
    [ApiDescriptionSettings("MsApi")]
    [Authorize]
    public class MsMaterialController : DataviewApiController<Material>
    {
        /// <summary>
        /// 上传文件类型集合
        /// </summary>
        private static readonly string[] IMAGE_EXT_ARR = { ".jpg", ".jpeg", ".png", ".gif" };
        /// <summary>
        /// Extension lists are checked in the order image, video, audio, document when no type is
        /// given, and matching uses the lower-cased extension including the dot.
        /// </summary>
        private static readonly string[] VIDEO_EXT_ARR = { ".mp4", ".avi", ".wmv", ".rmvb", ".rm", ".flv", ".mov", ".mkv" };
        private static readonly string[] AUDIO_EXT_ARR = { ".mp3", ".wav", ".aac", ".flac", ".ape", ".ogg", ".wma" };
        private static readonly string[] DOC_EXT_ARR = { ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".pdf", ".txt", ".zip", ".rar", ".7z" };

        private readonly AbsStorageProvider StorageProvider;

        public MsMaterialController(AbsStorageProvider storageProvider)
        {
            StorageProvider = storageProvider;
        }

        /// <summary>
        /// 保存实体
        /// </summary>
        /// <returns></returns>
        [Route("upload")]
        [HttpPost]
        [RequestSizeLimit(100_000_000)]
        [NoRequestVerification]
        [MsOperate( "上传")]
        public async Task<MaterialSaveResult> Upload(IFormFile file,[FromForm] string groupId,[FromForm] MsMaterialTypeEnum? type,[FromForm] string desc)
        {
            // The storage provider alone decides which extensions may be uploaded, independently
            // of the type lists below.
            if(!StorageProvider.IsAllowedExtension(file))
            {
                throw Furion.FriendlyException.Oops.Bah("上传文件不合法！");
            }

            if (string.IsNullOrEmpty(desc))
            {
                desc = file.FileName;
            }

            // Example: clip.MOV with no type gives ".mov", misses the image list and hits the
            // video list, so the type becomes 视频; an extension found in no list falls through to
            // 其他.
            if (type == null)
            {
                if (IMAGE_EXT_ARR.Contains(Path.GetExtension(file.FileName).ToLower()))
                {
                    type = MsMaterialTypeEnum.图片;
                }
                else if (VIDEO_EXT_ARR.Contains(Path.GetExtension(file.FileName).ToLower()))
                {
                    type = MsMaterialTypeEnum.视频;
                }
                else if (AUDIO_EXT_ARR.Contains(Path.GetExtension(file.FileName).ToLower()))
                {
                    type = MsMaterialTypeEnum.音频;
                }
                else if (DOC_EXT_ARR.Contains(Path.GetExtension(file.FileName).ToLower()))
                {
                    type = MsMaterialTypeEnum.文档;
                }
                else
                {
                    type = MsMaterialTypeEnum.其他;
                }
            }

            // The stored name is a 32-hex-digit GUID followed by the original extension, so the
            // client's file name is not reused in storage.
            string filename = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
            StorageResult storageResult = await StorageProvider.Save(file.OpenReadStream(), filename);

            // groupId must be empty or a numeric string, because long.Parse throws on anything
            // else; an empty value saves the material with no group.
            long returnId = DvService.SaveData(new Material() { 
                MaterialGroupId = string.IsNullOrEmpty(groupId) ? null : long.Parse(groupId), 
                Type = type,
                Desc = desc,
                Path = storageResult.AccessPath 
            });

            return new MaterialSaveResult() { Id = returnId, Path = storageResult.AccessPath };            
        }
    }
}
