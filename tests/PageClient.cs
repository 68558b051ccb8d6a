/*
 * Keeps one cookie-holding HTTP client and the last HTML page received, so each post rebuilds the
 * form from that page as a browser would submit it, and cookies set by the login stub go out with
 * later requests. Replies that are not HTML, or that answer a callback, are returned without
 * replacing Html, so the next post still starts from the last rendered page. Rows, Cell and Report
 * pull table cells and the report block out of HTML with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;

// Drives the started report page over HTTP as a browser would: it posts back the form's state
// (hidden fields, checked boxes, selected options) from the last response, with changes.
public class PageClient
{
    public static readonly string Root = Environment.GetEnvironmentVariable("PAGE_URL") ?? "http://127.0.0.1:8088";
    const string PagePath = "/src/PortfolioPerformanceCommCurrency.aspx";
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    public string Html;
    public HttpResponseMessage Response;

    public static PageClient SignedIn()
    {
        var page = new PageClient();
        page.Get("/stubs/Login.aspx");
        return page;
    }

    public string Get(string path)
    {
        Response = http.GetAsync(Root + path).Result;
        return Html = Response.Content.ReadAsStringAsync().Result;
    }

    // Name/value pairs that change the form before it is posted; a null value leaves the field out.
    public string Post(params string[] changes)
    {
        // Changes come as name, value pairs; an odd count reads past the end of the array and
        // throws IndexOutOfRangeException.
        var form = FormState();
        for (int i = 0; i < changes.Length; i += 2)
            form[changes[i]] = changes[i + 1];
        string body = string.Join("&", form.Where(f => f.Value != null).Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
        Response = http.PostAsync(Root + PagePath, new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;
        string reply = Response.Content.ReadAsStringAsync().Result;
        if (Response.Content.Headers.ContentType.MediaType == "text/html" && !form.ContainsKey("__CALLBACKID"))
            Html = reply;
        return reply;
    }

    public string Show(params string[] changes)
    {
        // FormState leaves submit buttons out, so pressing Show is imitated by adding the button's
        // name and value after the caller's changes.
        return Post(changes.Concat(new[] { "btnshow", "Show" }).ToArray());
    }

    Dictionary<string, string> FormState()
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
        {
            string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type") ?? "text";
            // As a browser does, buttons and unchecked boxes or radios are not sent; if a name
            // repeats, its last value is kept.
            if (name == null || type == "submit" || type == "button" || ((type == "checkbox" || type == "radio") && !input.Value.Contains("checked")))
                continue;
            form[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : "");
        }
        foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            // Falls back to the first option with a value, which is what a browser sends for a
            // list with no option selected.
            Match option = Regex.Match(select.Groups[2].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            if (!option.Success)
                option = Regex.Match(select.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
            if (option.Success)
                form[select.Groups[1].Value] = WebUtility.HtmlDecode(option.Groups[1].Value);
        }
        return form;
    }

    static string Attribute(string tag, string name)
    {
        // The leading whitespace stops the name from matching the end of a longer attribute; only
        // double-quoted values are found.
        Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    // The cells of each table row, heading rows as their one cell.
    public static List<string[]> Rows(string html)
    {
        // Cell contents are HTML-decoded but keep any inner tags: <tr><th>A</th><td>1</td></tr>
        // gives [A, 1].
        return Regex.Matches(html, "<tr>(.*?)</tr>", RegexOptions.Singleline).Cast<Match>()
            .Select(row => Regex.Matches(row.Groups[1].Value, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline).Cast<Match>()
                .Select(cell => WebUtility.HtmlDecode(cell.Groups[1].Value)).ToArray()).ToList();
    }

    public string Report
    {
        get
        {
            int start = Html.IndexOf("<div id=\"DivReport\">");
            return Html.Substring(start, Html.IndexOf("</div>", start) - start);
        }
    }

    // The cell under a column of the first row whose first cell is label.
    public static string Cell(string html, string label, string column)
    {
        List<string[]> rows = Rows(html);
        // A column missing from this heading row gives index -1, and the lookup then throws.
        string[] header = rows.First(r => r.Contains("Buy") || r.Contains("Booked P/L"));
        return rows.First(r => r[0] == label)[Array.IndexOf(header, column)];
    }
}
