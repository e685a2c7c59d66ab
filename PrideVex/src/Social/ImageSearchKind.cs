/*
 * Chooses a sticker or GIF search; the lowercase plural names are aliases, so parsing either
 * spelling gives the same value.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;
using System.Linq.Expressions;
using System.Runtime.Serialization.Json;

using BBLogLibraryCore;
using Newtonsoft.Json;
using TranscribeClientStatus = PrideVex.Social.TranscribeClientStatus;
using System.Security.Policy;

namespace PrideVex.Social
{
    public enum ImageSearchKind
    {
        Sticker,
        GIF,
        stickers = Sticker,
        gifs = GIF,
    }
}
