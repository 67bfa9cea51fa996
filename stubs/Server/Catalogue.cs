// Stands in for the app's backend content: catalogue, scene list, asset bundles and their manifest, images and video files.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace StandIn
{
    internal sealed class VideoFile
    {
        public byte[] Bytes;
        public bool Forbidden;
    }

    /// <summary>
    /// Builds the content and scenes replies from data/catalogue.json and data/scenes.json, with every URL on the
    /// request's base. Bundles are plain text, one asset name a line, named as the loaders read them:
    /// cartoons-menu "&lt;cartoon&gt;_menu"; cartoon bundle "&lt;cartoon&gt;_section_default" and
    /// "&lt;cartoon&gt;_&lt;season&gt;_season_thumbnail"; season bundle "&lt;cartoon&gt;_&lt;season&gt;_season_section" and
    /// "&lt;cartoon&gt;_&lt;season&gt;_&lt;video&gt;"; scene bundle "&lt;scene lower&gt;-scene" holding "Assets/Scenes/&lt;Scene&gt;.unity";
    /// jigsaw bundle "jigsawgame-illustrations-&lt;theme lower&gt;" holding "&lt;theme lower&gt;_illustration-&lt;n&gt;".
    /// </summary>
    internal static class Catalogue
    {
        public const string MenuBundle = "cartoons-menu";
        public const string ManifestKey = "bundles-manifest";

        private static readonly JsonNode Root = Data.Load("catalogue.json");
        private static readonly JsonObject SceneData = Data.Load("scenes.json").AsObject();
        private static readonly Dictionary<string, string> Bundles = BuildBundles();
        private static readonly string Manifest = BuildManifest();
        private static readonly Dictionary<string, VideoFile> Videos = BuildVideos();
        private static readonly HashSet<string> Images = ImageNames();
        private static readonly Dictionary<string, byte[]> Pngs = new Dictionary<string, byte[]>();

        private static IEnumerable<JsonObject> Items(JsonNode parent, string key) => parent[key].AsArray().Select(n => n.AsObject());

        private static string Key(JsonNode n) => (string)n["key"];

        private static string CartoonBundle(JsonNode cartoon) => Key(cartoon) + "-seasons";

        private static string SeasonBundle(JsonNode season) => Key(season) + "-thumbnails";

        private static IEnumerable<string> SceneNames => SceneData["scenes"].AsArray().Select(n => (string)n);

        private static IEnumerable<string> JigsawBundles =>
            SceneData["jigsawThemes"].AsArray().Select(n => "jigsawgame-illustrations-" + ((string)n).ToLowerInvariant());

        private static object BundleRef(string baseUrl, string key) => new { url = baseUrl + "bundles/" + key, key, HasVariants = false };

        private static object ManifestRef(string baseUrl) => new { url = baseUrl + "bundles/" + ManifestKey, key = ManifestKey };

        public static object Content(string baseUrl) => new
        {
            cartoons = Items(Root, "cartoons").Select((cartoon, c) => new
            {
                id = (int)cartoon["id"], sortOrder = c + 1, key = Key(cartoon), name = (string)cartoon["title"], version = (int)cartoon["version"],
                enabled = true, title = (string)cartoon["title"], pixelPerUnit = (int)cartoon["pixelPerUnit"],
                color = new { r = (int)cartoon["color"][0], g = (int)cartoon["color"][1], b = (int)cartoon["color"][2], a = (int)cartoon["color"][3] },
                sectionImage = baseUrl + "images/" + Key(cartoon) + "-section.png", urlImage = baseUrl + "images/" + Key(cartoon) + ".png",
                assetBundle = BundleRef(baseUrl, CartoonBundle(cartoon)),
                seasons = Items(cartoon, "seasons").Select((season, s) => new
                {
                    id = (int)season["id"], sortOrder = s + 1, key = Key(season), name = (string)season["name"], version = (int)season["version"],
                    cartoonID = (int)cartoon["id"],
                    thumbnailImage = baseUrl + "images/" + Key(season) + ".png", thumbnailSectionImage = baseUrl + "images/" + Key(season) + "-section.png",
                    assetBundle = BundleRef(baseUrl, SeasonBundle(season)),
                    videos = Items(season, "videos").Select((video, v) => new
                    {
                        id = (int)video["id"], sortOrder = v + 1, key = Key(video), name = (string)video["name"], version = (int)video["version"],
                        productName = (string)video["productName"] ?? "", cartoonID = (int)cartoon["id"], seasonID = (int)season["id"],
                        keyImage = "images/" + Key(video) + ".png", keyVideo = "videos/" + Key(video) + ".mp4",
                        pathImage = Key(video) + ".png", pathVideo = Key(video) + ".mp4",
                        urlVideo = baseUrl + "videos/" + Key(video) + ".mp4", urlImage = baseUrl + "images/" + Key(video) + ".png",
                        hasCryptedVersion = (string)video["crypted"] ?? "",
                    }),
                }),
            }),
            assetBundle = BundleRef(baseUrl, MenuBundle),
            assetBundleManifest = ManifestRef(baseUrl),
        };

        /// <summary>One entry a scene with its scene bundle, then one entry a jigsaw illustrations bundle, so each entry holds one bundle.</summary>
        public static object Scenes(string baseUrl) => new
        {
            scenes = SceneNames.Select(name => new { name, key = name.ToLowerInvariant() + "-scene" })
                .Concat(JigsawBundles.Select(key => new { name = key, key }))
                .Select(scene => new { scene.name, bundles = new[] { new { assetBundle = BundleRef(baseUrl, scene.key), manifest = ManifestRef(baseUrl) } } }),
        };

        public static string Bundle(string key) => key == ManifestKey ? Manifest : Bundles.GetValueOrDefault(key);

        public static VideoFile VideoFile(string file) => Videos.GetValueOrDefault(file);

        public static byte[] Image(string file)
        {
            if (!Images.Contains(file)) return null;
            lock (Pngs)
            {
                if (!Pngs.TryGetValue(file, out byte[] png)) Pngs[file] = png = Png(file);
                return png;
            }
        }

        private static Dictionary<string, string> BuildBundles()
        {
            var bundles = new Dictionary<string, string>();
            void Add(string key, IEnumerable<string> assets) => bundles[key] = string.Join("\n", assets) + "\n";
            Add(MenuBundle, Items(Root, "cartoons").Select(c => Key(c) + "_menu"));
            foreach (var cartoon in Items(Root, "cartoons"))
            {
                string c = Key(cartoon);
                Add(CartoonBundle(cartoon), new[] { c + "_section_default" }.Concat(Items(cartoon, "seasons").Select(s => $"{c}_{Key(s)}_season_thumbnail")));
                foreach (var season in Items(cartoon, "seasons"))
                    Add(SeasonBundle(season), new[] { $"{c}_{Key(season)}_season_section" }.Concat(Items(season, "videos").Select(v => $"{c}_{Key(season)}_{Key(v)}")));
            }
            foreach (string scene in SceneNames) Add(scene.ToLowerInvariant() + "-scene", new[] { $"Assets/Scenes/{scene}.unity" });
            int count = (int)SceneData["jigsawIllustrations"];
            foreach (string key in JigsawBundles)
            {
                string theme = key.Substring("jigsawgame-illustrations-".Length);
                Add(key, Enumerable.Range(1, count).Select(i => $"{theme}_illustration-{i}"));
            }
            return bundles;
        }

        /// <summary>The GroupedAssetBundleManifest JSON: one asset a bundle, hashed from the bytes served.</summary>
        private static string BuildManifest() => new JsonObject
        {
            ["assets"] = new JsonArray(Bundles.Select(b => (JsonNode)new JsonObject
            {
                ["fullFilePath"] = "bundles/" + b.Key, ["folderPath"] = "bundles", ["key"] = b.Key,
                ["hash"] = Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(b.Value))),
            }).ToArray()),
            ["platform"] = "Android",
        }.ToJsonString();

        /// <summary>A few KB of placeholder bytes a video, opening with "duration=&lt;seconds&gt;" for the player, served under its file name and, when encrypted, its encrypted name too.</summary>
        private static Dictionary<string, VideoFile> BuildVideos()
        {
            var videos = new Dictionary<string, VideoFile>();
            foreach (var video in Items(Root, "cartoons").SelectMany(c => Items(c, "seasons")).SelectMany(s => Items(s, "videos")))
            {
                string header = $"duration={2 + (int)video["id"] % 3}\nLANSATO STAND-IN VIDEO {Key(video)} v{(int)video["version"]}\n";
                var bytes = new byte[3072 + 512 * ((int)video["id"] % 5)];
                for (int i = 0; i < bytes.Length; i++) bytes[i] = i < header.Length ? (byte)header[i] : (byte)(i * 31 + (int)video["id"]);
                var file = new VideoFile { Bytes = bytes, Forbidden = video["forbidden"] is JsonNode f && (bool)f };
                videos[Key(video) + ".mp4"] = file;
                if (video["crypted"] is JsonNode crypted) videos[Key(video) + ".mp4" + (string)crypted] = file;
            }
            return videos;
        }

        private static HashSet<string> ImageNames()
        {
            var names = new HashSet<string>();
            foreach (var cartoon in Items(Root, "cartoons"))
            {
                names.Add(Key(cartoon) + ".png"); names.Add(Key(cartoon) + "-section.png");
                foreach (var season in Items(cartoon, "seasons"))
                {
                    names.Add(Key(season) + ".png"); names.Add(Key(season) + "-section.png");
                    foreach (var video in Items(season, "videos")) names.Add(Key(video) + ".png");
                }
            }
            foreach (var news in Data.Load("news.json")["items"].AsArray()) names.Add(((string)news["imageUrl"]).Split('/').Last());
            return names;
        }

        /// <summary>A real 32x18 RGB PNG of one colour taken from the name.</summary>
        private static byte[] Png(string name)
        {
            const int width = 32, height = 18;
            byte[] colour = SHA1.HashData(Encoding.UTF8.GetBytes(name));
            var raw = new byte[height * (1 + width * 3)];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    for (int c = 0; c < 3; c++) raw[y * (1 + width * 3) + 1 + x * 3 + c] = colour[c];
            var compressed = new MemoryStream();
            using (var zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true)) zlib.Write(raw);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, width); BigEndian(header, 4, height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void BigEndian(byte[] buffer, int offset, uint value)
        {
            for (int i = 0; i < 4; i++) buffer[offset + i] = (byte)(value >> (24 - 8 * i));
        }

        private static void BigEndian(byte[] buffer, int offset, int value) => BigEndian(buffer, offset, (uint)value);

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            var tail = new byte[4];
            BigEndian(tail, 0, Crc32(head.Skip(4).Concat(data)));
            png.Write(head); png.Write(data); png.Write(tail);
        }

        private static uint Crc32(IEnumerable<byte> bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }
    }
}
