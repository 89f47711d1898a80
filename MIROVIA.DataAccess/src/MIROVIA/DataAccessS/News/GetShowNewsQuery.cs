/*
 * Collects news items about a show title from RSS search feeds, trying sources in turn until some
 * result arrives. ExecuteAsync first queries Bing News with the title plus a language keyword. It
 * retries Bing with an explicit market when fewer than two items came back, and turns to Google
 * News only if the list is still empty. The language code, market and keyword all come from the
 * app's current runtime language, and ReadRssAsync fetches and parses each source into InfoItem
 * objects.
 */
namespace MIROVIA.DataAccessS.News
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using MIROVIA.Domain;
    using MIROVIA.DataAccess.Infra;
    using MIROVIA.Helpers;

    public class GetShowNewsQuery
    {
        /// <summary>
        /// Two-letter code passed as ned and hl to Google News; set once in the constructor.
        /// </summary>
        private readonly string _language;
        private readonly string _showName;
        private readonly AvailableLanguages _targetLanguage;

        public GetShowNewsQuery(string showTitle, AvailableLanguages targetLanguage)
        {
            this._showName = showTitle;
            this._targetLanguage = this._targetLanguage = LanguageHelper.GetAppCurrentRuntimeLanguage();
            // French, Spanish and Portuguese map to their own codes; every other value, including
            // Brazil, falls to en.
            switch (this._targetLanguage)
            {
                case AvailableLanguages.French:
                    this._language = "fr";
                    break;
                case AvailableLanguages.Spanish:
                    this._language = "es";
                    break;
                case AvailableLanguages.Portuguese:
                    this._language = "pt";
                    break;
                default:
                    this._language = "en";
                    break;
            }
        }

        public async Task<List<InfoItem>> ExecuteAsync()
        {
            var toReturn = new List<InfoItem>();
            // Any failure of a source (network, timeout, malformed XML) is swallowed so the next
            // fallback still runs; a failing source simply adds nothing.
            try
            {
                var newsBingsTask = this.RetrieveBingsInfoAsync(this._targetLanguage);
                var allItems = await newsBingsTask.ConfigureAwait(false);
                toReturn.AddRange(allItems);
            }
            catch (Exception)
            {
            }
            // True when fewer than two items arrived. Items from the market-forced retry are
            // appended, so one item from the first call plus three from the retry gives four.
            if (!toReturn.Any() || toReturn.Count < 2)
            {
                try
                {
                    var newsBingsTask = this.RetrieveBingsInfoAsync(this._targetLanguage, true);
                    var allItems = await newsBingsTask.ConfigureAwait(false);
                    toReturn.AddRange(allItems);
                }
                catch (Exception)
                {
                }
            }
            // Google is tried only when both Bing attempts produced nothing at all.
            if (!toReturn.Any())
            {
                try
                {
                    var newsGoogleTask = this.RetrieveGoogleInfoAsync();
                    var allItems = await newsGoogleTask.ConfigureAwait(false);
                    toReturn.AddRange(allItems);
                }
                catch (Exception)
                {
                }
            }

            return toReturn.ToList();
        }

        private async Task<List<InfoItem>> RetrieveBingsInfoAsync(AvailableLanguages targetLanguage, bool forceLanguage = false)
        {
            // The title and keyword are escaped together, so French gives the query text "title
            // série" and English "title show".
            GetKeywordAndLanguage(out var names, out var extra);
            var rssLink = $"https://www.bing.com/news/search?q={Uri.EscapeDataString(this._showName + extra)}&format=rss";

            // Without forceLanguage no mkt parameter is sent; with it, the market string from
            // GetKeywordAndLanguage, such as fr-FR, is appended.
            if (forceLanguage)
            {
                rssLink = $"{rssLink}&mkt={names}";
            }

            var allItems = await ReadRssAsync(rssLink).ConfigureAwait(false);
            return allItems;
        }

        private async Task<List<InfoItem>> RetrieveGoogleInfoAsync()
        {
            GetKeywordAndLanguage(out _, out var extra);
            var doc = await ReadRssAsync($"https://news.google.com/news/feeds?pz=1&cf=all&ned={this._language}&hl={this._language}&q={Uri.EscapeDataString(this._showName + extra)}&output=rss").ConfigureAwait(false);
            return doc;
        }

        /// <summary>
        /// Reads the runtime language on every call rather than the stored field; Portuguese and
        /// Brazil both give pt-BR, and any language not listed gives en-US with the keyword show.
        /// </summary>
        private static void GetKeywordAndLanguage(out string country, out string extra)
        {
            country = "";
            extra = "";
            switch (LanguageHelper.GetAppCurrentRuntimeLanguage())
            {
                case AvailableLanguages.French:
                    country = "fr-FR";
                    extra = " série";
                    break;
                case AvailableLanguages.Spanish:
                    country = "es-ES";
                    extra = " série";
                    break;
                case AvailableLanguages.Portuguese:
                case AvailableLanguages.Brazil:
                    country = "pt-BR";
                    extra = " série";
                    break;
                default:
                    country = "en-US";
                    extra = " show";
                    break;
            }
        }

        private static async Task<List<InfoItem>> ReadRssAsync(string url)
        {
            // A client is created and disposed per call with a 20-second timeout, using the
            // handler factory from RemoteQueryBase.
            using (var client = new HttpClient(RemoteQueryBase.CreateHttpMessageHandler()) { Timeout = TimeSpan.FromSeconds(20) })
            {
                client.DefaultRequestHeaders.Accept.ParseAdd("application/rss+xml");
                using (var request = new HttpRequestMessage())
                {
                    request.Method = HttpMethod.Get;

                    request.RequestUri = new Uri(url);
                    request.Headers.Accept.ParseAdd("application/rss+xml");
                    request.Headers.UserAgent.TryParseAdd("Mozilla/5.0 (Macintosh; Intel Mac OS X 10_13_5) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/67.0.3396.99 Safari/537.36");
                    // Whatever the status code, the body goes straight to XDocument.Parse; content
                    // that is not XML throws, and the exception reaches the catch in ExecuteAsync.
                    using (var response = await client.SendAsync(request).ConfigureAwait(false))
                    {
                        var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                        var doc = XDocument.Parse(result);
                        // A document without rss or channel elements makes Element return null and
                        // the next call throw, which ExecuteAsync also catches.
                        var rss = doc.Element("rss");
                        var channel = rss.Element("channel");
                        var items = channel.Elements("item");
                        var itemsList = items.Select(i =>
                        {
                            var toReturn = new InfoItem();
                            var t = i.Element("title");
                            // A missing or empty title, link or pubDate leaves that property at
                            // its default; a pubDate that DateTime.TryParse rejects is skipped the
                            // same way.
                            if (t != null && !string.IsNullOrEmpty(t.Value))
                            {
                                toReturn.Title = t.Value;
                            }
                            var l = i.Element("link");
                            if (l != null && !string.IsNullOrEmpty(l.Value))
                            {
                                toReturn.Link = l.Value;
                            }
                            var p = i.Element("pubDate");
                            if (p != null && !string.IsNullOrEmpty(p.Value) && DateTime.TryParse(p.Value, out var date))
                            {
                                toReturn.Date = date;
                            }

                            return toReturn;
                        }).ToList();
                        return itemsList;
                    }
                }
            }
        }
    }
}
