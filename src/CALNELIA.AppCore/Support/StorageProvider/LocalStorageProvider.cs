/*
 * Saves uploaded streams as files under wwwroot/upload in the content root and returns the URL
 * path under which static files serve them. Allowed extensions come from
 * StorageProvider:AllowedExtensions; with none configured, no file passes the check.
 */
namespace CALNELIA.AppCore.Support.StorageProvider;

/// <summary>存储结果</summary>
public class StorageResult
{
    public string AccessPath { get; set; } = string.Empty;
}

/// <summary>文件存储提供者</summary>
public abstract class AbsStorageProvider
{
    public abstract bool IsAllowedExtension(IFormFile file);

    public abstract Task<StorageResult> Save(Stream stream, string filename);
}

/// <summary>本地存储：wwwroot/upload</summary>
public class LocalStorageProvider : AbsStorageProvider
{
    private readonly string Folder;

    private readonly string[] AllowedExtensions;

    public LocalStorageProvider(IWebHostEnvironment environment, IConfiguration configuration)
    {
        Folder = Path.Combine(environment.ContentRootPath, "wwwroot", "upload");
        AllowedExtensions = configuration.GetSection("StorageProvider:AllowedExtensions").Get<string[]>() ?? [];
    }

    /// <summary>
    /// Only the lowercased extension is compared, dot included, so configured entries must look
    /// like ".png".
    /// </summary>
    public override bool IsAllowedExtension(IFormFile file) => AllowedExtensions.Contains(Path.GetExtension(file.FileName).ToLower());

    public override async Task<StorageResult> Save(Stream stream, string filename)
    {
        // A file with the same name is overwritten.
        Directory.CreateDirectory(Folder);
        using FileStream file = File.Create(Path.Combine(Folder, filename));
        await stream.CopyToAsync(file);
        return new StorageResult() { AccessPath = "/upload/" + filename };
    }
}
