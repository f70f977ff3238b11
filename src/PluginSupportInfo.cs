using System;
using System.Reflection;
using PaintDotNet;

namespace SpiralTextEffect {

    public class PluginSupportInfo : IPluginSupportInfo {
        public string Author					   => "Plugin Author";
        /// <summary>
        /// This and DisplayName read assembly attributes; each must be present, because indexing
        /// [0] into an empty attribute array throws.
        /// </summary>
        public string Copyright				 => (GetType().Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0] as AssemblyCopyrightAttribute).Copyright;
        public string DisplayName			   => (GetType().Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0] as AssemblyProductAttribute).Product;
        public Version Version					  => GetType().Assembly.GetName().Version;
        public Uri WebsiteUri					   => new Uri("http://plugins.example/");
    }
}
