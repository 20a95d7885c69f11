// Stand-in for the backend service's content: seed data, generated files (covers, book archives, voices, APK) and doc pages.
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace Stubs.Server;

public static class Seed
{
    static List<Para> P(params string[] s) => Enumerable.Range(0, s.Length / 2).Select(i => new Para { Text = s[2 * i], Translation = s[2 * i + 1] }).ToList();

    public static Data Create()
    {
        var d = new Data
        {
            NextId = 100,
            Discount = new Discount { MinAmount = 3, Ratio = 0.9 },
            Levels = { new() { Name = "普通用户", Growth = 0 }, new() { Name = "青铜会员", Growth = 10 }, new() { Name = "白银会员", Growth = 50 }, new() { Name = "黄金会员", Growth = 200 } },
            Categories =
            {
                new() { Id = 1, Label = "免费体验", OrderNum = 1, IsPublic = true },
                new() { Id = 11, Label = "自研绘本", OrderNum = 2 },
                new() { Id = 21, Label = "新概念英语", OrderNum = 3 },
            },
            Tags =
            {
                new() { Id = 1, Label = "跟读", UsageType = 1, Prompt = "Read the book sentence by sentence; the student repeats." },
                new() { Id = 2, Label = "角色A", UsageType = 2, Prompt = "The student plays role A; you play role B." },
                new() { Id = 3, Label = "角色B", UsageType = 3, Prompt = "The student plays role B; you play role A." },
                new() { Id = 4, Label = "指导", UsageType = 1, Prompt = "Explain the book's words simply." },
                new() { Id = 5, Label = "讨论", UsageType = 1, Prompt = "Talk about the story in easy English." },
            },
            Voices =
            {
                new() { Id = 1, Key = "en_female_amy", Name = "Amy", Feature = "美式英语女声", Gender = 0, Language = 1 },
                new() { Id = 2, Key = "en_male_tom", Name = "Tom", Feature = "美式英语男声", Gender = 1, Language = 1 },
                new() { Id = 3, Key = "zh_female_xiaoyu", Name = "小雨", Feature = "普通话女声", Gender = 0, Language = 0 },
                new() { Id = 4, Key = "zh_male_xiaoming", Name = "小明", Feature = "普通话男声", Gender = 1, Language = 0 },
            },
            Goods =
            {
                new() { Id = 1, Type = 1, Name = "10小时会话时长", ParValue = 600, Price = 30, Validity = "永久有效" },
                new() { Id = 2, Type = 1, Name = "30小时会话时长", ParValue = 1800, Price = 80, Validity = "永久有效" },
                new() { Id = 3, Type = 2, Name = "月卡", ParValue = 30, Price = 25, Validity = "30天" },
                new() { Id = 4, Type = 2, Name = "年卡", ParValue = 365, Price = 198, Validity = "365天" },
                new() { Id = 5, Type = 2, Name = "连续包月", ParValue = 30, Price = 19.9, Validity = "30天", AutoRenewal = true, Description = "到期自动续费，可随时取消" },
            },
        };
        d.Books.Add(new Book
        {
            Id = 1, CategoryId = 1, Level = 1, OrderNum = 1, Title = "The Little Seed", Content = "米娅种下一颗小种子。", Keywords = "seed,plant",
            Pages = { P("Mia puts a little seed in the ground.", "米娅把一颗小种子放进土里。", "She gives it water every day.", "她每天给它浇水。"),
                      P("One morning, a green leaf comes out.", "一天早上，长出了一片绿叶。", "Mia is very happy.", "米娅非常开心。") },
            RoleA = { "Hello, little seed!", "Do you want some water?", "Look, you have a leaf!" },
            RoleB = { "Hello, Mia!", "Yes, please. I am thirsty.", "Thank you for your help!" },
        });
        d.Books.Add(new Book
        {
            Id = 2, CategoryId = 1, Level = 1, OrderNum = 2, Title = "My Red Kite", Content = "汤姆在大风天放风筝。", Keywords = "kite,wind",
            Pages = { P("Tom has a red kite.", "汤姆有一只红色的风筝。", "The wind is strong today.", "今天风很大。"),
                      P("The kite flies high in the sky.", "风筝在天空中高高地飞。", "Tom runs and laughs.", "汤姆一边跑一边笑。") },
        });
        d.Books.Add(new Book
        {
            Id = 3, CategoryId = 11, Level = 2, OrderNum = 1, Title = "A Day at the Zoo", Content = "星期天去动物园。", Keywords = "zoo,animal", Password = "zoo2024",
            Pages = { P("We go to the zoo on Sunday.", "我们星期天去动物园。", "The monkeys jump from tree to tree.", "猴子们在树间跳来跳去。"),
                      P("The elephant eats a big banana.", "大象吃了一根大香蕉。", "We take many photos.", "我们拍了很多照片。") },
            RoleA = { "Dad, what is that animal?", "Can it eat bananas?", "I love the zoo!" },
            RoleB = { "It is an elephant.", "Yes, it likes bananas very much.", "Me too. Let's come again." },
        });
        d.Books.Add(new Book
        {
            Id = 4, CategoryId = 11, Level = 2, OrderNum = 2, Title = "The Big Rain", Content = "莉莉在雨中玩耍。", Keywords = "rain,umbrella", HasIllustration = false,
            Pages = { P("Dark clouds fill the sky.", "乌云布满了天空。", "Big drops of rain start to fall.", "大雨点开始落下。"),
                      P("Lily opens her yellow umbrella.", "莉莉打开了她的黄色雨伞。", "She jumps in the puddles.", "她在水坑里跳来跳去。") },
        });
        d.Books.Add(new Book
        {
            Id = 5, CategoryId = 21, Level = 3, OrderNum = 1, Title = "At the Bookshop", Content = "本在书店买书。", Keywords = "book,shop",
            Pages = { P("Ben wants to buy a new book.", "本想买一本新书。", "He asks the shop assistant for help.", "他请店员帮忙。"),
                      P("The book costs ten dollars.", "这本书十美元。", "Ben pays and says thank you.", "本付了钱并说了谢谢。") },
            RoleA = { "Excuse me, where are the story books?", "How much is this one?", "Here you are. Thank you!" },
            RoleB = { "They are on the second shelf.", "It is ten dollars.", "You're welcome. Enjoy your book!" },
        });
        foreach (var b in d.Books) b.Tags = b.RoleA.Count > 0 ? new() { 1, 2, 3, 4, 5 } : new() { 1, 4, 5 };
        return d;
    }

    // ---- generated files ----

    public static string ResName(Book b) => $"book_{b.Id}_v{b.Version}.zip";
    public const string ConfigFile = "book.xml", ApkPath = "/files/app/student-1.1.0.apk";

    /// <summary>Covers, voice samples and the update APK under the files folder.</summary>
    public static void EnsureFiles(Store s)
    {
        void Put(string rel, Func<byte[]> make)
        {
            var path = Path.Combine(s.FilesDir, rel);
            if (File.Exists(path)) return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, make());
        }
        foreach (var b in s.D.Books) Put($"covers/{b.Id}.png", () => Png(60, 80, b.Id * 40, 120, 200 - b.Id * 30));
        foreach (var v in s.D.Voices)
        {
            Put($"voices/{v.Key}.wav", () => Wav(0.4, 300 + v.Id * 80));
            Put($"voices/{v.Key}.png", () => Png(32, 32, 200, 100 + v.Id * 30, 80));
        }
        Put("app/student-1.1.0.apk", () => Encoding.ASCII.GetBytes("PK stand-in APK of version 1.1.0\n"));
    }

    /// <summary>Builds the book's archive (config XML, page PNGs, paragraph WAVs); protected with ZipCrypto when the book has a password.</summary>
    public static string EnsureArchive(Store s, Book b)
    {
        var path = Path.Combine(s.FilesDir, "books", ResName(b));
        if (File.Exists(path)) return path;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var zip = new ZipOutputStream(File.Create(path)))
        {
            if (!string.IsNullOrEmpty(b.Password)) zip.Password = b.Password;
            void Add(string name, byte[] bytes)
            {
                zip.PutNextEntry(new ZipEntry(name) { DateTime = DateTime.Now });
                zip.Write(bytes, 0, bytes.Length);
                zip.CloseEntry();
            }
            Add(ConfigFile, Encoding.UTF8.GetBytes(ConfigXml(b)));
            for (int p = 0; p < b.Pages.Count; p++)
            {
                Add($"p{p + 1}.png", Png(90, 60, 80 + p * 60, 160, 90 + b.Id * 20));
                for (int i = 0; i < b.Pages[p].Count; i++) Add($"p{p + 1}_{i + 1}.wav", Wav(0.3 + b.Pages[p][i].Text.Length / 100.0, 440 + i * 110));
            }
        }
        return path;
    }

    /// <summary>The config in the shape of ReadingConfig (XmlRoot Book, PageList/Page, ParagraphsList/Paragraph).</summary>
    public static string ConfigXml(Book b)
    {
        int id = 0;
        var pages = b.Pages.Select((paras, p) => new XElement("Page",
            new XElement("PageNo", p + 1), new XElement("PageImage", $"p{p + 1}.png"),
            new XElement("ParagraphsList", paras.Select((x, i) => new XElement("Paragraph",
                new XElement("Id", ++id), new XElement("Text", x.Text), new XElement("Translation", x.Translation),
                new XElement("AudioName", $"p{p + 1}_{i + 1}.wav"))))));
        return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("Book", new XAttribute("version", b.Version),
            new XElement("BookId", b.Id), new XElement("BookName", b.Title), new XElement("PageList", pages))).ToString();
    }

    /// <summary>A solid-colour RGB PNG.</summary>
    public static byte[] Png(int w, int h, int r, int g, int b)
    {
        var raw = new byte[h * (w * 3 + 1)];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
            {
                int o = y * (w * 3 + 1) + 1 + x * 3;
                raw[o] = (byte)r; raw[o + 1] = (byte)g; raw[o + 2] = (byte)b;
            }
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
        var ms = new MemoryStream();
        ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var t = Encoding.ASCII.GetBytes(type);
            ms.Write(BE((uint)data.Length)); ms.Write(t); ms.Write(data);
            ms.Write(BE(Crc(t.Concat(data).ToArray())));
        }
        Chunk("IHDR", BE((uint)w).Concat(BE((uint)h)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return ms.ToArray();
    }

    static byte[] BE(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

    static uint Crc(byte[] data)
    {
        uint c = 0xFFFFFFFF;
        foreach (var d in data)
        {
            c ^= d;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
        }
        return ~c;
    }

    /// <summary>A 16 kHz mono 16-bit WAV tone.</summary>
    public static byte[] Wav(double seconds, double freq)
    {
        int n = (int)(16000 * seconds);
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + n * 2); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data")); w.Write(n * 2);
        for (int i = 0; i < n; i++) w.Write((short)(Math.Sin(2 * Math.PI * freq * i / 16000) * 6000 * Math.Min(1, (n - i) / 800.0)));
        w.Flush();
        return ms.ToArray();
    }

    // ---- pages ----

    public static readonly Dictionary<string, (string title, string body)> Docs = new()
    {
        ["user_agreement"] = ("用户协议", "<p>使用本应用即表示您同意本协议。请妥善保管账号和密码；充值内容一经使用不予退还。</p>"),
        ["privacy_policy"] = ("隐私政策", "<p>我们只收集提供服务所需的信息：手机号码、昵称、头像和学习记录。录音仅用于语音识别。</p>"),
        ["app_help"] = ("帮助", "<p>选择绘本后点击阅读，可播放整页或单句音频。在AI会话中按住说话即可与AI老师对话。</p>"),
        ["faq"] = ("常见问题", "<p>忘记密码：在登录页点击“忘记密码?”，用短信验证码设置新密码。</p>"),
        ["level_help"] = ("积分和等级说明", "<p>读完一本绘本得1积分和2成长值，每消费1元得1积分和1成长值，积分有效期一年。</p>"),
    };

    public static string Html(string title, string body) =>
        $"<!DOCTYPE html><html lang=\"zh-CN\"><head><meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width\"><title>{title}</title></head><body><h2>{title}</h2>{body}</body></html>";
}
