/*
 * Models the content catalogue. A Videos response wraps a Content root whose cartoons hold
 * seasons, each season holds videos, and the root also carries bundle references. All levels share
 * VideoContainer's id, key, version and bundle fields. Each level maps its images from its own
 * JSON keys through private fields behind the overridden Thumbnail and SectionImage. A Video turns
 * its relative image and video paths into document paths through PathUpdatedPerformed and caches
 * them in private fields; its existence, delete and equality checks all go through that resolved
 * video path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace EvvaRo
{
    // ReSharper disable InconsistentNaming
    public class Videos : Response
    {
        [JsonProperty("data")] public Content Content;

        /// <summary>
        /// Parses with the shared Converter.Settings, the same settings the ToJson extension at the
        /// end of the file uses.
        /// </summary>
        public static Videos FromJson(string json) => JsonConvert.DeserializeObject<Videos>(json, Converter.Settings);

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            // Content defines no equality of its own, so this is a reference comparison. Two
            // responses are equal only when they hold the same Content instance, or when both hold
            // null.
            return Content == ((Videos)obj).Content;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private void _stripClasses()
        {
            new Videos();
            new Content();
            new Video();
            new Cartoon();
        }
    }

    // the root content
    public class Content : IDataResponse
    {
        [JsonProperty("cartoons")] public Cartoon[] Cartoons;
        [JsonProperty("assetBundle")] public AssetBundleData AssetBundle;
        [JsonProperty("assetBundleManifest")] public AssetBundleData AssetBundleManifest;

        public static Content FromJson(string json) => JsonConvert.DeserializeObject<Content>(json, Converter.Settings);

        public static string ToJson(Content self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }

    public class AssetBundleData
    {
        [JsonProperty("url")]
        public string Url;

        [JsonProperty("key")]
        public string Key;

        /// <summary>
        /// No JsonProperty attribute, but Newtonsoft.Json still matches public fields by name, so a
        /// HasVariants key would set it; otherwise it stays false.
        /// </summary>
        public bool HasVariants = false;
    }
    // any container, cartoon, season, video
    public class VideoContainer
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("sortOrder")]
        public int sortOrder = 0;
        [JsonProperty("key")] public string Key;
        [JsonProperty("name")] public string Name;
        [JsonProperty("version")] public int Version;
        [JsonIgnore]
        public virtual string Thumbnail {get; set;}
        [JsonIgnore]
        public virtual string SectionImage { get; set; }
        [JsonProperty("assetBundle")]
        public AssetBundleData AssetBundle;

        /// <summary>
        /// Compares only Version and ignores ids and keys. A null argument throws because toCompare
        /// is dereferenced.
        /// </summary>
        public bool SameVersionOf(VideoContainer toCompare)
        {
            return toCompare.Version == this.Version;
        }

        /// <summary>
        /// Returns the cached full path and resolves it when there is none. With tempFullPath null
        /// and path "ep.mp4", the document path for "ep.mp4" is built through PathUtil. When the
        /// cached path already ends in "/ep.mp4", it is returned unchanged without calling
        /// PathUtil. Callers store the result back into their cache field.
        /// </summary>
        public string PathUpdatedPerformed(string tempFullPath, string path)
        {
            var pathData = path;
            var doRecache = tempFullPath == null;
            var oldPathsData = tempFullPath?.Split('/');
            if (oldPathsData != null && oldPathsData.Length > 0)
            {
                var oldPath = oldPathsData.Last();
                if (!pathData.Equals(oldPath))
                {
                    pathData = oldPath;
                    doRecache = true;
                }
            }
            if (doRecache)
            {
                tempFullPath = PathUtil.Instance.GetDocumentFilePath(pathData, true);
            }
            return tempFullPath;
        }
    }

    public class Cartoon : VideoContainer
    {
        [JsonProperty("enabled")] public bool Enabled;
        [JsonProperty("title")]
        public string Title;
        [JsonProperty("pixelPerUnit")]
        public int PixelPerUnit;
        /// <summary>
        /// Hides the inherited Name field: code holding a Cartoon reference reads Title, while code
        /// holding a VideoContainer reference reads the deserialized name.
        /// </summary>
        public string Name => Title;
        
        [JsonProperty("seasons")]
        public Season[] Seasons;

        [JsonIgnore]
        public bool IsSingleSeason => Seasons != null && Seasons.Length == 1;

        [JsonProperty("color")]
        public SimpleColor ColorData;

        /// <summary>
        /// Cartoons take their images from sectionImage and urlImage; Season and Video map the same
        /// properties from other keys.
        /// </summary>
        [JsonProperty("sectionImage")] private string sectionImage;
        [JsonProperty("urlImage")]
        private string thumbnail;
        [JsonIgnore]
        public override string Thumbnail
        {
            get => thumbnail;
            set => thumbnail = value;
        }
        [JsonIgnore]
        public override string SectionImage
        {
            get => sectionImage;
            set => sectionImage = value;
        }

        [JsonIgnore]
        public Sprite Sprite;

        /// <summary>
        /// Flattens the seasons in order into a fresh list and skips null seasons and seasons
        /// without videos. Null entries inside a Videos array are kept. When there are no seasons
        /// it returns an empty list, never null.
        /// </summary>
        public List<Video> AllVideos()
        {
            List<Video> list = new List<Video>();
            if (Seasons == null || Seasons.Length <= 0)
            {
                return list;
            }
            foreach (var season in Seasons)
            {
                if (season == null || season.Videos == null)
                {
                    continue;
                }
                list.AddRange(season.Videos);
            }
            return list;
        }
    }

    public class SimpleColor
    {
        [JsonProperty("r")]
        public int R;
        [JsonProperty("g")]
        public int G;
        [JsonProperty("b")]
        public int B;
        [JsonProperty("a")]
        public int A;
        
        [JsonIgnore]
        public Color Color
        {
            get
            {
                // Color.clear marks the cache as empty, so a colour with all four channels at zero
                // is rebuilt on every read. Changing R, G, B or A directly does not refresh an
                // already cached colour.
                if (color == Color.clear)
                {

                    color = new Color(R / 255f, G / 255f, B / 255f, A / 255f);
                }
                return color;
            }
            set
            {
                // Truncates toward zero: a channel of 0.5 becomes (int)127.5 = 127. The getter
                // still returns the assigned Color rather than 127/255, because it is cached just
                // below.
                R = (int)(value.r * 255);
                G = (int)(value.g * 255);
                B = (int)(value.b * 255);
                A = (int)(value.a * 255);
                color = value;
            }
        }
        [JsonIgnore]
        private Color color = Color.clear;
    }

    public class Season: VideoContainer
    {
        [JsonProperty("videos")] public Video[] Videos;
        [JsonProperty("cartoonID")] 
        public int CartoonId;
        [JsonProperty("thumbnailSectionImage")] private string sectionImage;
        [JsonProperty("thumbnailImage")]
        private string thumbnail;
        [JsonIgnore]
        public override string SectionImage { 
            get => sectionImage; 
            set => sectionImage = value; 
        }
        [JsonIgnore]
        public override string Thumbnail {
            get => thumbnail;
            set => thumbnail = value;
        }
    }
    public class Video : VideoContainer
    {
        [JsonProperty("name")] public string Title;
        /// <summary>
        /// These cache the resolved document paths between reads; they are private and
        /// unattributed, so Newtonsoft.Json never serializes them.
        /// </summary>
        private string tempFullPathImage;
        private string tempFullPathVideo;
        [JsonProperty("productName")]
        public string ProductName;

        [JsonProperty("cartoonID")] public int CartoonId;

        [JsonProperty("seasonID")] public int SeasonId;

        [JsonProperty("keyImage")] public string KeyImage;

        [JsonProperty("keyVideo")] public string KeyVideo;

        [JsonProperty("pathImage")] public string PathImage;

        [JsonProperty("pathVideo")] public string PathVideo;

        [JsonProperty("urlVideo")] public string UrlVideo;

        [JsonProperty("urlImage")]
        private string thumbnail;

        /// <summary>
        /// A non-empty value both marks the video as encrypted and is the suffix appended to its
        /// URL.
        /// </summary>
        [JsonProperty("hasCryptedVersion")]
        public string HasCryptedVersion;

        [JsonIgnore]
        public bool IsCrypted => !string.IsNullOrEmpty(HasCryptedVersion);
        /// <summary>
        /// Any non-empty product name makes the video pay-per-view.
        /// </summary>
        [JsonIgnore]
        public bool IsPayPerView => !string.IsNullOrEmpty(ProductName);
        [JsonIgnore]
        public string VideoUrlCrypted
        {
            get
            {
                // With UrlVideo "u" and HasCryptedVersion "c" the result is "uc". An unencrypted
                // video returns UrlVideo as is, null included.
                var toReturn = this.UrlVideo;
                if (this.IsCrypted)
                {
                    toReturn = this.UrlVideo + this.HasCryptedVersion;
                }
                return toReturn;
            }
        }
        [JsonIgnore]
        public string ImageFullPath {
            get
            {
                // Every read goes through PathUpdatedPerformed and stores the result back, so the
                // first read builds the path and later reads reuse it.
                this.tempFullPathImage = this.PathUpdatedPerformed(this.tempFullPathImage, this.PathImage);
                return this.tempFullPathImage;
            }
        }

        [JsonIgnore]
        public string VideoFullPath
        {
            get
            {
                var pathVideo = this.PathVideo;
                if (this.IsCrypted)
                {
                    pathVideo += this.HasCryptedVersion;
                }
                this.tempFullPathVideo = this.PathUpdatedPerformed(this.tempFullPathVideo, pathVideo);
                return this.tempFullPathVideo;
            }
        }

        [JsonIgnore]
        public override string Thumbnail
        {
            get => thumbnail;
            set => thumbnail = value;
        }

        /// <summary>
        /// Runtime-only state that is never read from or written to JSON and starts as false.
        /// </summary>
        [JsonIgnore]
        public bool IsFragmented = false;

        [JsonIgnore]
        public bool IsPlaying = false;

        public bool VideoExists()
        {
            // A null or empty path counts as missing without touching the file system.
            return !string.IsNullOrEmpty(VideoFullPath) && System.IO.File.Exists(VideoFullPath);
        }

        public bool IsDownloading()
        {
            // Delegates to the DownloaderManager singleton and hands it this instance.
            return DownloaderManager.Instance.IsDownloadingVideo(this);
        }

        public void DeleteVideo()
        {
            // The path is captured before the existence check. A missing file makes the call a
            // silent no-op with no log entry.
            var toDelete = VideoFullPath;
            if (!VideoExists())
            {
                return;
            }
            System.IO.File.Delete(toDelete);
            Debug.LogFormat("#CYLEVO# File deleted: {0}", toDelete);
        }

        public override bool Equals(object obj)
        {
            // Equality rests on the resolved local video path, so two Video objects that point to
            // the same file are equal whatever their id or title.
            return this.VideoFullPath == ((Video)obj).VideoFullPath;
        }

        public override int GetHashCode()
        {
            // Hashes the resolved local video path that Equals compares, so equal videos hash
            // alike. EqualityComparer hashes a null string as 0.
            return EqualityComparer<string>.Default.GetHashCode(VideoFullPath);
        }

    }

    public static class Serialize
    {
        /// <summary>
        /// Extension counterpart of Videos.FromJson, serializing with the same Converter.Settings.
        /// </summary>
        public static string ToJson(this Videos self) => JsonConvert.SerializeObject(self, Converter.Settings);
    }
}
