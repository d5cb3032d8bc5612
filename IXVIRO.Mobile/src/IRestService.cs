/*
 * Declares HTTP calls for sending location, error text and log files, plus a nullable version
 * lookup; the posting calls return the raw HttpResponseMessage for callers to check.
 */
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Models;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

public interface IRestService
{
    Task<HttpResponseMessage> SaveCurrentLocationAsync(LegacyLocationDto location);

    Task<HttpResponseMessage> LogErrorAsync(string message);

    Task<HttpResponseMessage> UploadLogFileAsync(MemoryStream fileStream, string username, string company);

    Task<VersionInfo?> GetMobileVersionAsync();
}
