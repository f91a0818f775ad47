// Stand-in for UnityEngine (Unity's engine, not rebuilt here): the plain enums the scripts and the stand-in
// engine use, with Unity's numbers.
namespace UnityEngine
{
    /// <summary>
    /// Only None and Space are declared, out of Unity's much longer list of key codes.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Space = 32,
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6,
        Czech = 7, Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13,
        French = 14, German = 15, Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20,
        Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27,
        Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42,
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum Space
    {
        World = 0,
        Self = 1,
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
    }

    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public enum AndroidActivityIndicatorStyle
    {
        Small = 2,
    }
}
