// Stand-in for the SwaggerWcf package, which is not served: the attributes the API contracts
// use to document themselves. They carry their texts; nothing here generates a document.
using System;

namespace SwaggerWcf.Attributes
{
    /// <summary>Marks a service class or contract with the base path it is documented under.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public class SwaggerWcfAttribute : Attribute
    {
        public SwaggerWcfAttribute(string servicePath)
        {
            ServicePath = servicePath;
        }

        public string ServicePath { get; }
    }

    /// <summary>Documents one operation.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class SwaggerWcfPathAttribute : Attribute
    {
        public SwaggerWcfPathAttribute(string summary = null, string description = null, string remarks = null)
        {
            Summary = summary;
            Description = description;
            Notes = remarks;
        }

        public string Summary { get; set; }

        public string Description { get; set; }

        public string Notes { get; set; }

        public bool Ignore { get; set; }
    }

    /// <summary>Leaves an operation, parameter or member out of the documentation.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SwaggerWcfHiddenAttribute : Attribute
    {
    }

    /// <summary>Marks a member whose type refers to itself.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class SwaggerWcfRecursiveAttribute : Attribute
    {
    }
}
