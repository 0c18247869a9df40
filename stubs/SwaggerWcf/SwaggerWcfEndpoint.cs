// Stand-in for the SwaggerWcf package, which is not served: the endpoint the core's API
// documentation route calls. It writes a Swagger 2.0 document from the contracts' attributes;
// the package's swagger-ui files are not here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SwaggerWcf.Attributes;
using SwaggerWcf.Models;

namespace SwaggerWcf.Models
{
    public class Info
    {
        public string Title { get; set; }

        public string Description { get; set; }
    }

    public class SecurityAuthorization
    {
        public string Type { get; set; }

        public string Description { get; set; }
    }

    public class SecurityDefinitions : Dictionary<string, SecurityAuthorization>
    {
    }
}

namespace SwaggerWcf
{
    public class SwaggerWcfEndpoint
    {
        private static Info info = new Info();
        private static SecurityDefinitions securityDefinitions = new SecurityDefinitions();

        public static void Configure(Info info, SecurityDefinitions securityDefinitions = null)
        {
            SwaggerWcfEndpoint.info = info ?? new Info();
            SwaggerWcfEndpoint.securityDefinitions = securityDefinitions ?? new SecurityDefinitions();
        }

        /// <summary>Every interface marked [SwaggerWcf(path)] in the loaded assemblies, each of its
        /// operations as a POST under that path.</summary>
        public Stream GetSwaggerFile()
        {
            var sb = new StringBuilder();
            sb.Append("{\"swagger\":\"2.0\",\"info\":{\"title\":").Append(Str(info.Title))
              .Append(",\"description\":").Append(Str(info.Description)).Append(",\"version\":\"1\"}");
            sb.Append(",\"securityDefinitions\":{")
              .Append(string.Join(",", securityDefinitions.Select(s => Str(s.Key) + ":{\"type\":" + Str(s.Value.Type) + ",\"description\":" + Str(s.Value.Description) + "}")))
              .Append("},\"paths\":{");
            var paths = new List<string>();
            foreach (var type in AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).Where(t => t.IsInterface))
            {
                var service = type.GetCustomAttribute<SwaggerWcfAttribute>();
                if (service == null || type.GetCustomAttribute<SwaggerWcfHiddenAttribute>() != null) continue;
                foreach (var method in type.GetMethods())
                {
                    var doc = method.GetCustomAttribute<SwaggerWcfPathAttribute>();
                    if (method.GetCustomAttribute<SwaggerWcfHiddenAttribute>() != null || (doc != null && doc.Ignore)) continue;
                    // Every operation becomes a POST with one 200 response and no parameters,
                    // whatever its WCF verb attributes say.
                    paths.Add(Str(service.ServicePath.TrimEnd('/') + "/" + method.Name) + ":{\"post\":{\"tags\":[" + Str(type.Name)
                        + "],\"summary\":" + Str(doc?.Summary) + ",\"description\":" + Str(doc?.Description) + ",\"responses\":{\"200\":{\"description\":\"OK\"}}}}");
                }
            }
            sb.Append(string.Join(",", paths)).Append("}}");
            return new MemoryStream(Encoding.UTF8.GetBytes(sb.ToString()));
        }

        public Stream StaticContent(string content)
        {
            // The package serves its bundled swagger-ui files from this call; this stub throws for
            // every path.
            throw new FileNotFoundException("The swagger-ui files are not part of this stand-in.", content);
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private static string Str(string s)
        {
            if (s == null) return "null";
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < ' ') sb.AppendFormat("\\u{0:x4}", (int)c);
                else sb.Append(c);
            }
            return sb.Append('"').ToString();
        }
    }
}
