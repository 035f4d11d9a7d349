/*
 * Both enums are converted by StringEnumConverter, so JSON carries member names rather than
 * numbers. Renaming a member changes its wire value, while reordering members does not.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Garlarel.SDK.Models
{   
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SimulatorOriginDto
    {
        Unknown,
        Web,
        Mobile,
        Bot
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum SimulatorTypeDto
    {
        Examen,
        Exercice,
        Priorities,
        Smart,
        Quick,
        Daily,
        Other,
        Ultimate
    }
}
