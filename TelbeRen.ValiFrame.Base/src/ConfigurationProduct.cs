using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;

#if !__MonoCS__
using Newtonsoft.Json;
using NJsonSchema;

namespace TelbeRen.ValiFrame.Base
{
    [JsonObject]
    public struct ProductConfiguration
    {
        public static ProductConfiguration FromJsonString(string jsonConfig)
        {
            JsonSchema schema = NJsonSchema.JsonSchema.FromType(typeof(ProductConfiguration));
            var errors = schema.Validate(jsonConfig);
            if (errors.Count > 0)
            {
                List<string> errorStrings = new List<string>();
                errorStrings.Add("Product configuration parsing error:");
                foreach(var error in errors)
                {
                    string description;
                    if(error.HasLineInfo)
                    {
                        description = string.Format("'{0}' in '{1}' at line {2}, position {3}", error.Kind, error.Path, error.LineNumber, error.LinePosition);
                    }
                    else
                    {
                        description = string.Format("'{0}' in '{1}'", error.Kind, error.Path);
                    }
                    errorStrings.Add(description);
                }
                throw new Exception(string.Join(Environment.NewLine, errorStrings));
            }
            var config = JsonConvert.DeserializeObject<ProductConfiguration>(jsonConfig,
                new JsonSerializerSettings
                {
                    MissingMemberHandling = MissingMemberHandling.Error
                });
            return config;
        }

        public IdentityConfiguration Identity { get; set; }
        public VersionConfiguration Version { get; set; }
        public DisplayConfiguration Display { get; set; }
    }

    [JsonObject]
    public struct IdentityConfiguration
    {
        public string Standard { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProductGroupE ProductGroup { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ProgramTypeE ProgramType { get; set; }
        public UInt32 GroupKey { get; set; }
    }

    [JsonObject]
    public struct VersionConfiguration
    {
        public UInt32 Major { get; set; }
        public UInt32 Minor { get; set; }
        public UInt32 Patch { get; set; }
        public UInt32 Revision { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BuildTypeE BuildType { get; set; }
        public string Comment { get; set; }
        public DateTime ReleaseDate { get; set; }
    }

    [JsonObject]
    public struct DisplayConfiguration
    {
        public string CompanyLabelLong { get; set; }
        public string CompanyLabelShort { get; set; }
        public string StandardLabelLong { get; set; }
        public string StandardLabelShort { get; set; }
        public string PartnerProgramLabel { get; set; }
        public string ProgramLabel { get; set; }
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public GuiStyleE GuiStyle { get; set; }
        public string IconSet { get; set; }
    }
}
#endif
