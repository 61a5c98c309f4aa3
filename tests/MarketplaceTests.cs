using System;
using System.Collections.Generic;
using Process = System.Diagnostics.Process;
using ProcessStartInfo = System.Diagnostics.ProcessStartInfo;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using AssetsCore;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs the banner server stand-in (one process and port for the whole run) on a folder the tests fill with
/// a catalogue made for the run, and builds the gate that banners and ratings ask first.
/// </summary>
public abstract class MarketTest : SceneTest
{
    /// <summary>
    /// Seven banners in catalogue order, then the background; the parse test takes the first seven.
    /// </summary>
    protected static readonly string[] Ids = { "g1", "g2", "k1", "big1", "btn1", "ban1", "dyn1", "background" };
    /// <summary>
    /// A new folder per run, so runs never share catalogue or image files.
    /// </summary>
    static readonly string Root = Path.Combine(Path.GetTempPath(), "banner-server-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Filled from the output reader thread, so every access locks it.
    /// </summary>
    static readonly List<string> Log = new List<string>();
    static int _port;
    static Process _server;
    protected GameObject GateContent;
    MathUnlocker _gate;

    // The engine stand-in's HttpClient reads HTTP_PROXY once per process, so it is set before any WWW exists.
    [ModuleInitializer]
    internal static void PointWwwAtServer()
    {
        // Port 0 lets the OS pick a free port, which is released again so the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // Every WWW request goes through this proxy, so the example hosts are answered by the
        // server.
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:" + _port);
    }

    protected MarketTest()
    {
        // English titles unless a test sets another language.
        Application.systemLanguage = SystemLanguage.English;
        // The catalogue state and the gate's event are static: start each test as a fresh run does.
        Static(typeof(Marketplace), "_postData", null);
        Static(typeof(Marketplace), "<IsLoad>k__BackingField", false);
        Marketplace.IsLocked = true;
        Static(typeof(MathUnlocker), "OnComplete", null);
        MathUnlocker.Sender = null;
        Static(typeof(AdsService), "ShowAds", false);
        // Started by the first test only and shared by the rest.
        if (_server == null)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "BannerServer.dll"));
            start.ArgumentList.Add(Root);
            start.ArgumentList.Add(_port.ToString());
            // The image folder must exist before the server serves from Root.
            Directory.CreateDirectory(Path.Combine(Root, "img"));
            _server = Process.Start(start);
            // The handler is attached before reading starts, so no line is missed.
            _server.OutputDataReceived += (s, e) => { lock (Log) { if (e.Data != null) Log.Add(e.Data); } };
            _server.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { _server.Kill(); Directory.Delete(Root, true); };
            // Mark 0: the start line is the server's first output.
            Assert.True(Served(0, "on http://127.0.0.1:" + _port));
        }
    }

    static void Static(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
    }

    protected static int Mark()
    {
        lock (Log) return Log.Count;
    }

    // Waits for a server log line (after mark) that ends with the text, e.g. "/img/g1.png -> 304".
    protected static bool Served(int mark, string end)
    {
        // Does not step frames: it only waits on the server's log.
        return Until(() => { lock (Log) return Log.Skip(mark).Any(l => l.EndsWith(end)); }, false);
    }

    // Steps frames (in real time, as the downloads run on threads) until done, for at most 10 s.
    protected static bool Until(Func<bool> done, bool step = true)
    {
        var end = DateTime.UtcNow.AddSeconds(10);
        while (!done())
        {
            if (DateTime.UtcNow > end)
            {
                return false;
            }
            Thread.Sleep(5);
            if (step)
            {
                EngineHost.Step();
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the served catalogue: two categories (games: g1 g2, books: k1), the four special lists, a background,
    /// texts in English and Russian, and each banner's PNG (g2's of the given size); cut off, only its first half.
    /// </summary>
    protected static void Catalogue(string rootAttributes = "", string englishExtra = "", int g2Size = 4, bool cutOff = false)
    {
        // Neither language has a text for books, so its title is empty.
        var xml = new StringBuilder("<marketplace bannerShowPeriod=\"30\" background=\"http://banners.apps.example/img/background.png\""
            + " ratingUrl=\"http://rate.example/firefighters\" " + rootAttributes + ">"
            + "<language id=\"en\"><text id=\"market_games\">Games</text><text id=\"market_g1\">Fire truck</text>" + englishExtra + "</language>"
            + "<language id=\"ru\"><text id=\"market_games\">Игры</text><text id=\"market_g1\">Пожарная машина</text></language>");
        // The last four ids are the special lists; Categories reports only games and books.
        foreach (var category in new[] { "games:g1:g2", "books:k1", "big:big1", "buttons:btn1", "banners:ban1", "dynamics:dyn1" })
        {
            var parts = category.Split(':');
            xml.Append("<category id=\"" + parts[0] + "\">");
            foreach (var id in parts.Skip(1))
            {
                // g1 alone carries name and value attributes, which the parse test reads back as
                // the games category's "tag" param.
                xml.Append("<banner id=\"" + id + "\" url=\"http://store.example/" + id + "\" src=\"http://banners.apps.example/img/" + id
                    + ".png\" age=\"3\"" + (id == "g1" ? " name=\"tag\" value=\"new\"" : "") + "><param name=\"color\" value=\"red\"/></banner>");
                // Only g2's size varies, so between loads g2's bytes change and g1's do not: 200
                // against 304.
                File.WriteAllBytes(Path.Combine(Root, "img", id + ".png"), Png(id == "g2" ? g2Size : 4, 4));
            }
            xml.Append("</category>");
        }
        File.WriteAllBytes(Path.Combine(Root, "img", "background.png"), Png(64, 32));
        Directory.CreateDirectory(Path.Combine(Root, "market"));
        string text = xml + "</marketplace>";
        // Halving the text cuts the XML off mid-document.
        File.WriteAllText(Path.Combine(Root, "market", BuildConfigLoader.LoadConfiguration().BannerID + ".xml"), cutOff ? text.Substring(0, text.Length / 2) : text);
    }

    // A valid PNG of w x h black pixels.
    protected static byte[] Png(int w, int h)
    {
        // Each row is a filter byte of 0 and then 3 bytes per pixel: 4 x 4 gives (4 * 3 + 1) * 4 =
        // 52 zero bytes. The stream stays open so the bytes can be read after z is disposed.
        var pixels = new MemoryStream();
        using (var z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
        {
            z.Write(new byte[(w * 3 + 1) * h]);
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        // Bit depth 8, colour type 2 (RGB), then compression, filter and interlace all 0.
        Chunk(png, "IHDR", Be(w).Concat(Be(h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk(png, "IDAT", pixels.ToArray());
        Chunk(png, "IEND", new byte[0]);
        return png.ToArray();
    }

    static void Chunk(Stream png, string type, byte[] data)
    {
        // The CRC covers the type and the data; the length written first counts the data only.
        byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
        uint crc = ~0u;
        foreach (byte b in body)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                // CRC-32 with the reflected polynomial: 0u - (crc & 1) is all ones when the low
                // bit is set, else 0.
                crc = (crc >> 1) ^ (0xEDB88320u & (0u - (crc & 1)));
            }
        }
        png.Write(Be(data.Length));
        png.Write(body);
        png.Write(Be((int)~crc));
    }

    /// <summary>
    /// Big-endian, as PNG requires.
    /// </summary>
    static byte[] Be(int v)
    {
        return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
    }

    protected static Marketplace Market()
    {
        return Add<Marketplace>(Obj("Marketplace"));
    }

    protected void Gate()
    {
        _gate = GateRulesTests.BuildGate();
        GateContent = (GameObject)Get(_gate, "_content");
    }

    protected void AnswerGate(bool right)
    {
        GateRulesTests.Solve(_gate, right);
    }

    protected static string Cached(string id)
    {
        // Cached files are named by id, with no extension.
        return Path.Combine(Marketplace.MarketDir, id);
    }
}

public class MarketplaceTests : MarketTest
{
    [Fact]
    public void Job05_Marketplace_LoadsCatalogueAndImages_OpensBannerBehindGate()
    {
        Catalogue();
        Gate();
        var backs = new List<tk2dSpriteFromTexture> { Add<tk2dSpriteFromTexture>(Obj("Back1")), Add<tk2dSpriteFromTexture>(Obj("Back2")) };
        Add<MarketplaceControl>(Obj("MarketplaceControl"), "_background", backs);
        Market();
        int mark = Mark();
        Play();
        Assert.True(Until(() => Marketplace.IsLoad));
        Run(0.2f);
        // The catalogue is requested by POST with name=firefighters.
        Assert.True(Served(mark, "POST http://banners.apps.example/market?name=firefighters -> 200"));
        Assert.Equal(new[] { "games", "books" }, Marketplace.Categories.Select(c => c.Id));
        Assert.Equal("Games", Marketplace.Title(Marketplace.Category("games")));
        Assert.Equal("http://rate.example/firefighters", Marketplace.RatingUrl);
        Assert.All(Ids.Append("versions"), id => Assert.True(File.Exists(Cached(id)), id));
        Assert.All(backs, b => Assert.Equal(64, b.texture.width));
        // The second banner of games is g2.
        Banner banner = Marketplace.Category("games").Banners[1];
        Marketplace.Open(banner);
        Assert.True(GateContent.activeSelf);
        // A wrong answer opens nothing and leaves the gate shown.
        AnswerGate(false);
        Assert.Empty(Application.OpenedUrls);
        AnswerGate(true);
        Assert.Equal(new[] { "http://store.example/g2" }, Application.OpenedUrls);
        Assert.False(GateContent.activeSelf);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Parse_FillsCategoriesSpecialListsAndTitlesOfCurrentLanguage()
    {
        Application.systemLanguage = SystemLanguage.Russian;
        Catalogue();
        Market();
        Play();
        Assert.True(Until(() => Marketplace.IsLoad));
        Category games = Marketplace.Category("games");
        Assert.Equal(new[] { "games", "books" }, Marketplace.Categories.Select(c => c.Id));
        Assert.Equal(new[] { "g1", "g2" }, games.Banners.Select(b => b.Id));
        Assert.Equal("new", games.Params["tag"]);
        Assert.Equal("big1", Assert.Single(Marketplace.BigBanners).Id);
        Assert.Equal("btn1", Assert.Single(Marketplace.Buttons).Id);
        Assert.Equal("ban1", Assert.Single(Marketplace.Banners).Id);
        Assert.Equal("dyn1", Assert.Single(Marketplace.Dynamics).Id);
        // The background is not a banner, so it is left out.
        Assert.Equal(Ids.Take(7), Marketplace.AllBanners.Select(b => b.Id));
        Banner g1 = games.Banners[0];
        Assert.Equal(new object[] { "games", "http://store.example/g1", "3", "red", false },
            new object[] { g1.Category, g1.Url, g1.Params["age"], g1.Params["color"], g1.Params.ContainsKey("src") });
        Assert.Equal("dynamics", Marketplace.Dynamics[0].Category);
        Assert.Equal("Игры", Marketplace.Title(games));
        Assert.Equal("Пожарная машина", Marketplace.Title(g1));
        Assert.Equal("Игры", Localization.Get("market_games"));
        Assert.Equal("", Marketplace.Title("books"));
    }

    [Fact]
    public void Cache_KeepsImagesWithVersions_NextLoadSendsIfNoneMatchAndUses304()
    {
        Catalogue();
        Marketplace market = Market();
        Play();
        Assert.True(Until(() => Marketplace.IsLoad));
        Assert.Equal(Png(4, 4), File.ReadAllBytes(Cached("g1")));
        Assert.Equal(Png(64, 32), File.ReadAllBytes(Cached("background")));
        var versions = LitJson.JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(Cached("versions")));
        // One version per image, plus "marketplace" for the catalogue itself.
        Assert.Equal(Ids.Append("marketplace").OrderBy(i => i), versions.Keys.OrderBy(i => i));
        Assert.All(Marketplace.AllBanners, b => Assert.Equal(versions[b.Id], b.Params["version"]));
        string g1 = versions["g1"], g2 = versions["g2"];

        // Next load: the catalogue and g1 are unchanged (304, cache used), g2's image has changed (200).
        Catalogue(g2Size: 5);
        int mark = Mark();
        market.Reload();
        Assert.True(Until(() => Marketplace.IsLoad));
        Assert.True(Served(mark, "/market?name=firefighters -> 304"));
        Assert.True(Served(mark, "/img/g1.png -> 304"));
        Assert.True(Served(mark, "/img/g2.png -> 200"));
        Assert.Equal(new[] { "games", "books" }, Marketplace.Categories.Select(c => c.Id));
        Assert.Equal("Games", Marketplace.Title("games"));
        Assert.Equal(Png(4, 4), File.ReadAllBytes(Cached("g1")));
        Assert.Equal(Png(5, 4), File.ReadAllBytes(Cached("g2")));
        Assert.Equal(g1, Marketplace.Version("g1"));
        Assert.NotEqual(g2, Marketplace.Version("g2"));
        Assert.Empty(Debug.Errors);
    }

    [Theory]
    [InlineData("versions")]
    [InlineData("catalogue")]
    [InlineData("cut off")]
    public void Error_CorruptVersionsBrokenOrCutOffCatalogue_WipesCache_LoadAfterWorks(string broken)
    {
        Catalogue();
        Marketplace market = Market();
        Play();
        Assert.True(Until(() => Marketplace.IsLoad));
        if (broken == "versions")
        {
            // Invalid JSON.
            File.WriteAllText(Cached("versions"), "{\"g1\": [");
        }
        else if (broken == "catalogue")
        {
            // A text without an id breaks the catalogue.
            Catalogue(englishExtra: "<text>no id</text>");
        }
        else
        {
            Catalogue(cutOff: true);
        }
        market.Reload();
        // The versions file vanishing marks the wipe; the other files and the load state are
        // checked after a short run.
        Assert.True(Until(() => !File.Exists(Cached("versions"))));
        Run(0.2f);
        Assert.False(Marketplace.IsLoad);
        Assert.All(Ids.Append("versions"), id => Assert.False(File.Exists(Cached(id)), id));

        // With a good catalogue back, the load after a wipe fills the cache again.
        Catalogue();
        market.Reload();
        Assert.True(Until(() => Marketplace.IsLoad));
        Assert.Equal(2, Marketplace.Categories.Count);
        Assert.All(Ids.Append("versions"), id => Assert.True(File.Exists(Cached(id)), id));
    }
}
