/*
 * Serializable data model for a news item, plus request and response wrappers around a list of
 * items. A News item carries the server fields, a locally kept read flag, and a local file name
 * and image key, both derived lazily from the last segment of the image URL. Equality uses Id
 * alone, so list lookups match a server item with its saved copy even when other fields differ.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class News
{
    public News(int id, string header, string subheader, string content, string imageUrl, string cmd, string imageKey,
        bool hasPromoLink)
    {
        this.Id = id;
        this.Header = header;
        this.Subheader = subheader;
        this.Content = content;
        this.ImageUrl = imageUrl;
        this.Cmd = cmd;
        this.ImageKey = imageKey;
        this.HasPromoLink = hasPromoLink;
    }

    public int Id;
    public string Header;
    public string Subheader;
    public string Content;
    public string ImageUrl;
    public string ImagePath;
    public string ImageKey;
    public string Cmd;
    public bool HasPromoLink;
    /// <summary>
    /// Serialized along with the item, so the read state survives in the local save file.
    /// </summary>
    public bool read = false;


    public string GetImagePath
    {
        get
        {
            // Example: ".../img/banner.png" yields "banner.png", which is cached in ImagePath on
            // first use and then resolved against the documents folder.
            if (string.IsNullOrEmpty(ImagePath))
            {
                string[] segments = ImageUrl.Split('/');
                ImagePath = segments[segments.Length - 1];
            }

            return PathUtil.Instance.GetDocumentFilePath(ImagePath);
        }
    }

    public string GetImageKey
    {
        get
        {
            // Only an exact empty string triggers derivation. For ".../banner.v2.png" the key
            // becomes "banner", the text before the first dot.
            if (ImageKey == string.Empty)
            {
                string[] parts = ImageUrl.Split('/');
                ImageKey = parts[parts.Length - 1];
                parts = ImageKey.Split('.');
                ImageKey = parts[0];
            }
            return ImageKey;
        }
    }

    public override bool Equals(object obj)
    {
        News other = obj as News;
        return Id.Equals(other.Id);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override string ToString()
    {
        return $"[News: id={Id}, header={Header}, subheader={Subheader}, content={Content}, imageUrl={ImageUrl}, cmd={Cmd}, key={ImageKey}]";
    }
}

[Serializable]
public class NewsRequest
{
    public NewsRequest()
    {
    }
}

[Serializable]
public class NewsResponse : EvvaRo.Response
{
    public NewsResponse(List<News> newsList, bool status, string error)
    {
        this.newsList = newsList;
        this.Status = status;
        this.ErrorMessage = error;
    }

    public List<News> newsList;
}
