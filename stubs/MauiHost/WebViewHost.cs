// Stand-in for the phone's browser engine behind MAUI's WebView: loads a page's URL over HTTP (host names mapped to this machine as a hosts file would), raises Navigating and Navigated, and evaluates the app's scripts against the loaded page.
// The page is parsed by AngleSharp and its scripts run in Jint (AngleSharp.Js); nothing is rendered.
using System.Net;
using AngleSharp;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Scripting;
using Jint;
using Jint.Native;
using Jint.Runtime;
using Microsoft.Maui.Handlers;

namespace MauiHost;

/// <summary>
/// What the phone's web views share: the host-name map, the cookie jar and the HTTP client. A host
/// name the map lacks is not looked up: its pages fail to load.
/// </summary>
sealed class HostBrowser(IReadOnlyDictionary<string, string> hosts, HostLog log)
{
    readonly HttpClient _client = new(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = false });

    public CookieContainer Cookies { get; } = new();

    public HttpClient Client => _client;

    public HostLog Log => log;

    /// <summary>The address on this machine that serves the URL, or null when its host is not mapped.</summary>
    public Uri? Map(Uri url) =>
        hosts.TryGetValue(url.Host, out var address) ? new Uri(new Uri(address), url.PathAndQuery) : null;

    /// <summary>Gives a web view of the app its engine, as the platform does when the view is shown.</summary>
    public void Attach(WebView view, IMauiContext context)
    {
        if (view.Handler is not null)
            return;
        var handler = new HostWebViewHandler(this);
        handler.SetMauiContext(context);
        view.Handler = handler;
    }
}

/// <summary>
/// A WebView's handler: the property mapper loads "Source", the command mapper answers
/// "EvaluateJavaScriptAsync" (as Android does: the result as JSON, "null" for undefined or an
/// error) and "Reload".
/// </summary>
sealed class HostWebViewHandler : ViewHandler<IWebView, object>, IWebViewDelegate
{
    static readonly PropertyMapper<IWebView, HostWebViewHandler> Properties = new()
    {
        [nameof(IWebView.Source)] = (handler, view) => view.Source?.Load(handler),
    };

    static readonly CommandMapper<IWebView, HostWebViewHandler> Commands = new()
    {
        [nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, _, request) =>
            ((EvaluateJavaScriptAsyncRequest)request!).TrySetResult(handler.Evaluate(((EvaluateJavaScriptAsyncRequest)request!).Script)),
        [nameof(IWebView.Reload)] = (handler, _, _) =>
        {
            if (handler._url is { } url)
                _ = handler.NavigateAsync(url, WebNavigationEvent.Refresh, HttpMethod.Get, null);
        },
    };

    readonly HostBrowser _browser;
    readonly IBrowsingContext _context = BrowsingContext.New(Configuration.Default.WithJs());
    IDocument? _document;
    Uri? _url;

    public HostWebViewHandler(HostBrowser browser) : base(Properties, Commands) => _browser = browser;

    protected override object CreatePlatformView() => new();

    public void LoadUrl(string? url)
    {
        if (Uri.TryCreate(url, UriKind.Absolute, out var uri))
            _ = NavigateAsync(uri, WebNavigationEvent.NewPage, HttpMethod.Get, null);
    }

    public void LoadHtml(string? html, string? baseUrl)
    {
        _document = Open(html ?? "", baseUrl ?? "about:blank");
        _url = null;
    }

    /// <summary>
    /// One navigation: Navigating for the address and for each redirect (the app may cancel), the
    /// request to the mapped address with the jar's cookies, then Navigated for the page loaded.
    /// </summary>
    async Task NavigateAsync(Uri url, WebNavigationEvent navigationEvent, HttpMethod method, HttpContent? body)
    {
        for (var hop = 0; hop < 10; hop++)
        {
            if (VirtualView.Navigating(navigationEvent, url.ToString()))
            {
                _browser.Log.Write($"[web] the app cancelled {url}");
                return;
            }
            if (_browser.Map(url) is not { } target)
            {
                _browser.Log.Write($"[web] {url.Host} has no address on this machine (--host NAME=URL); not loaded");
                VirtualView.Navigated(navigationEvent, url.ToString(), WebNavigationResult.Failure);
                return;
            }
            var request = new HttpRequestMessage(method, target) { Content = body };
            if (_browser.Cookies.GetCookieHeader(url) is { Length: > 0 } cookies)
                request.Headers.Add("Cookie", cookies);
            HttpResponseMessage response;
            try
            {
                response = await _browser.Client.SendAsync(request);
            }
            catch (HttpRequestException ex)
            {
                _browser.Log.Write($"[web] {url}: {ex.Message}");
                VirtualView.Navigated(navigationEvent, url.ToString(), WebNavigationResult.Failure);
                return;
            }
            if (response.Headers.TryGetValues("Set-Cookie", out var setCookies))
                foreach (var cookie in setCookies)
                    _browser.Cookies.SetCookies(url, cookie);
            if ((int)response.StatusCode is >= 300 and < 400 && response.Headers.Location is { } location)
            {
                url = new Uri(url, location);
                (method, body) = (HttpMethod.Get, null);
                continue;
            }
            var html = await response.Content.ReadAsStringAsync();
            _document = Open(html, url.ToString());
            _url = url;
            VirtualView.Navigated(navigationEvent, url.ToString(),
                response.IsSuccessStatusCode ? WebNavigationResult.Success : WebNavigationResult.Failure);
            return;
        }
        VirtualView.Navigated(navigationEvent, url.ToString(), WebNavigationResult.Failure);
    }

    /// <summary>Parses the page and runs its scripts, off the UI thread while the UI thread waits.</summary>
    IDocument Open(string html, string address) =>
        Task.Run(() => _context.OpenAsync(r => r.Content(html).Address(address))).GetAwaiter().GetResult();

    /// <summary>The script's value as Android's evaluateJavascript gives it: JSON, or "null".</summary>
    string Evaluate(string script)
    {
        if (_document is null)
            return "null";
        var engine = _context.GetService<JsScriptingService>()!.GetOrCreateJint(_document);
        try
        {
            var value = engine.Evaluate(script);
            return value.IsUndefined() ? "null" : engine.Evaluate("JSON.stringify").AsObject().Call(value).ToString();
        }
        catch (Exception ex) when (ex is JavaScriptException or JintException)
        {
            _browser.Log.Write($"[web] script error in {script}: {ex.Message}");
            return "null";
        }
    }

    static HostWebViewHandler? On(Page page) =>
        page.GetVisualTreeDescendants().OfType<WebView>().Select(w => w.Handler).OfType<HostWebViewHandler>().FirstOrDefault();

    /// <summary>A person types into a field of the page shown, found by id or name.</summary>
    public static bool Type(Page page, string what, string text)
    {
        if (On(page)?._document?.QuerySelectorAll("input, textarea").OfType<IHtmlElement>()
                .FirstOrDefault(e => e.Id == what || e.GetAttribute("name") == what) is not { } field)
            return false;
        if (field is IHtmlInputElement input) input.Value = text; else ((IHtmlTextAreaElement)field).Value = text;
        return true;
    }

    /// <summary>A person taps a button of the page shown, found by id or text; a submit button sends its form.</summary>
    public static bool Tap(Page page, string what)
    {
        var handler = On(page);
        if (handler?._document?.QuerySelectorAll("button, input[type=submit]").OfType<IHtmlElement>()
                .FirstOrDefault(e => e.Id == what || string.Equals(Text(e), what, StringComparison.OrdinalIgnoreCase)) is not { } button)
            return false;
        if (button.Closest("form") is IHtmlFormElement form && handler._url is not null && button.GetAttribute("type") is null or "submit")
        {
            var fields = form.QuerySelectorAll("input[name], textarea[name]").OfType<IHtmlElement>()
                .Select(e => KeyValuePair.Create(e.GetAttribute("name")!, e is IHtmlInputElement i ? i.Value : ((IHtmlTextAreaElement)e).Value));
            var action = new Uri(handler._url!, form.GetAttribute("action") ?? "");
            if (form.Method.Equals("post", StringComparison.OrdinalIgnoreCase))
                _ = handler.NavigateAsync(action, WebNavigationEvent.NewPage, HttpMethod.Post, new FormUrlEncodedContent(fields));
            else
                _ = handler.NavigateAsync(new UriBuilder(action) { Query = new FormUrlEncodedContent(fields).ReadAsStringAsync().Result }.Uri,
                    WebNavigationEvent.NewPage, HttpMethod.Get, null);
        }
        return true;
    }

    static string Text(IHtmlElement e) => e is IHtmlInputElement input ? input.Value : e.TextContent.Trim();

    /// <summary>What a person sees of the page: its address, headings and text, fields and buttons.</summary>
    public static string Describe(WebView view)
    {
        if (view.Handler is not HostWebViewHandler { _document: { } document } handler)
            return (view.Source as UrlWebViewSource)?.Url ?? "";
        var lines = new List<string> { handler._url?.ToString() ?? document.Url };
        foreach (var e in document.Body?.QuerySelectorAll("h1, h2, p, td, input, textarea, button").OfType<IHtmlElement>() ?? [])
        {
            var line = e switch
            {
                IHtmlInputElement { Type: "submit" } i => $"button: {i.Value}",
                IHtmlInputElement { Type: "hidden" } i => $"hidden {i.Id}: \"{i.Value}\"",
                IHtmlInputElement { Type: "password" } i => $"field {i.Id ?? i.Name}: \"{new string('*', i.Value.Length)}\"",
                IHtmlInputElement i => $"field {i.Id ?? i.Name}: \"{i.Value}\"",
                IHtmlTextAreaElement t => $"field {t.Id ?? t.Name}: \"{t.Value}\"",
                IHtmlButtonElement b => $"button: {b.TextContent.Trim()}",
                _ when e.TextContent.Trim() is { Length: > 0 } text => $"text: {text}",
                _ => null
            };
            if (line is not null)
                lines.Add(line);
        }
        return string.Join("\n      ", lines);
    }
}
