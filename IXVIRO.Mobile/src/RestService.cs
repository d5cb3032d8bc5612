using IXVIRO.Mobile;
using IXVIRO.Mobile.Models;
using IXVIRO.Mobile.Services;
using System.IO;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

/// <summary>
/// Plain HTTP calls to the back end outside the Refit client. Every call is made against the
/// selected environment's BaseApiUrl, so an environment switch applies to the next call.
/// </summary>
public class RestService : IRestService
{
    private static readonly HttpClient _client = new();
    private readonly IEnvironmentService _envService;

    public RestService(IEnvironmentService envService)
    {
        _envService = envService;
    }

    private Uri Url(string path) => new(new Uri(_envService.BaseApiUrl.TrimEnd('/') + "/"), path);

    public Task<HttpResponseMessage> SaveCurrentLocationAsync(LegacyLocationDto location)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, Url(Constants.LocationEndPoint))
        {
            Content = JsonContent.Create(location)
        };
        request.Headers.Add("x-api-key", Constants.ApiKey);
        return _client.SendAsync(request);
    }

    public Task<HttpResponseMessage> LogErrorAsync(string message)
    {
        return _client.PostAsJsonAsync(Url("api/ErrorLog"), new { Message = message });
    }

    public Task<HttpResponseMessage> UploadLogFileAsync(MemoryStream fileStream, string username, string company)
    {
        fileStream.Position = 0;
        var form = new MultipartFormDataContent
        {
            { new StreamContent(fileStream), "file", "logs.zip" },
            { new StringContent(username), "username" },
            { new StringContent(company), "company" }
        };
        return _client.PostAsync(Url("api/LogFile"), form);
    }

    /// <summary>
    /// Null when the back end can't be reached or doesn't answer with a version.
    /// </summary>
    public async Task<VersionInfo?> GetMobileVersionAsync()
    {
        try
        {
            return await _client.GetFromJsonAsync<VersionInfo>(Url("api/MobileVersion"));
        }
        catch (HttpRequestException)
        {
            return null;
        }
    }
}
