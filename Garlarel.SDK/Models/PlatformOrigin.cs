using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Garlarel.SDK.Models;

/// <summary>
/// Represents the platform from which the user or request originates.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum PlatformOrigin
{
    /// <summary>
    /// Indicates an unknown or unspecified origin.
    /// </summary>
    Unknown,

    /// <summary>
    /// Indicates the request originates from the Garlarel web platform.
    /// </summary>
    WebGarlarel,

    /// <summary>
    /// Indicates the request originates from an unrecognized mobile platform.
    /// </summary>
    MobileUnknow,

    /// <summary>
    /// Indicates the request originates from the Android mobile platform.
    /// </summary>
    MobileAndroid,

    /// <summary>
    /// Indicates the request originates from the iOS mobile platform.
    /// </summary>
    MobileiOS
}
