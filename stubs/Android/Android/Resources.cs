// Stand-in for the app's compiled resources (Android.Content.Res.Resources, Android.Util's display
// metrics) and AndroidX.Core's FileProvider: resource ids are the app's Resource designer constants,
// their content the files of the app's Resources/ folder (layouts, xml, values), as aapt packs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.PM;
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>The app's resources and the screen's metrics (a 1080 x 2340 phone of density 2.75).</summary>
    public class Resources : Java.Lang.Object
    {
        internal static Resources Instance { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics
        {
            Density = 2.75f,
            ScaledDensity = 2.75f,
            DensityDpi = 440,
            Xdpi = 440,
            Ydpi = 440,
            WidthPixels = 1080,
            HeightPixels = 2340,
        };

        public string[] GetStringArray(int id)
        {
            var (type, name) = ResourceTable.Name(id);
            return type == "array" && ResourceTable.Arrays().TryGetValue(name, out var items) ? items.ToArray()
                : throw new NotFoundException("String array resource ID #0x" + id.ToString("x"));
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string message)
                : base(message)
            {
            }
        }
    }

    /// <summary>
    /// The app's resource table: id to type and name through the Resource designer class, and the files
    /// of Resources/ (values/*.xml hold strings and string arrays).
    /// </summary>
    internal static class ResourceTable
    {
        static Assembly s_loadedFor;
        static Dictionary<int, (string, string)> s_names;
        static Dictionary<string, string> s_strings;
        static Dictionary<string, List<string>> s_arrays;

        static void Load()
        {
            var app = PackageManager.AppAssembly;
            if (s_loadedFor == app)
            {
                return;
            }
            s_names = new Dictionary<int, (string, string)>();
            var designer = app.GetTypes().FirstOrDefault(t => t.Name == "Resource" && !t.IsNested && t.Namespace != "Android");
            foreach (var nested in designer?.GetNestedTypes() ?? Type.EmptyTypes)
            {
                foreach (var field in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int)))
                {
                    s_names[(int)field.GetRawConstantValue()] = (nested.Name.ToLowerInvariant(), field.Name);
                }
            }
            s_strings = new Dictionary<string, string>();
            s_arrays = new Dictionary<string, List<string>>();
            var values = Path.Combine(PackageManager.AppDirectory, "Resources", "values");
            foreach (var file in Directory.Exists(values) ? Directory.GetFiles(values, "*.xml") : new string[0])
            {
                var root = XDocument.Load(file).Root;
                foreach (var text in root.Elements("string"))
                {
                    s_strings[(string)text.Attribute("name")] = text.Value;
                }
                foreach (var array in root.Elements("string-array"))
                {
                    s_arrays[(string)array.Attribute("name")] = array.Elements("item").Select(i => Resolve(i.Value.Trim())).ToList();
                }
            }
            s_loadedFor = app;
        }

        /// <summary>The type ("layout", "id", "mipmap"…) and name of a resource id.</summary>
        internal static (string Type, string Name) Name(int id)
        {
            Load();
            return s_names.TryGetValue(id, out var name) ? name : throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
        }

        /// <summary>The id of a named resource; 0 when the app has none.</summary>
        internal static int Id(string type, string name)
        {
            Load();
            return s_names.FirstOrDefault(n => n.Value == (type, name)).Key;
        }

        internal static Dictionary<string, List<string>> Arrays()
        {
            Load();
            return s_arrays;
        }

        /// <summary>A value of a resource file: "@string/name" is the string, anything else itself.</summary>
        internal static string Resolve(string value)
        {
            if (value != null && value.StartsWith("@string/", StringComparison.Ordinal))
            {
                Load();
                return s_strings.TryGetValue(value.Substring(8), out var text) ? text : throw new Resources.NotFoundException("String resource " + value);
            }
            return value;
        }

        /// <summary>The XML file of a layout or xml resource, by id or by reference ("@xml/name").</summary>
        internal static XElement Xml(int id)
        {
            var (type, name) = Name(id);
            return Xml(type, name);
        }

        internal static XElement Xml(string reference)
        {
            var parts = reference.TrimStart('@').Split('/');
            return Xml(parts[0], parts[1]);
        }

        static XElement Xml(string type, string name)
        {
            var file = Path.Combine(PackageManager.AppDirectory, "Resources", type, name + ".xml");
            return File.Exists(file) ? XDocument.Load(file).Root : throw new Resources.NotFoundException("File res/" + type + "/" + name + ".xml");
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public float ScaledDensity { get; set; }
        public int DensityDpi { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5,
    }

    public static class TypedValue
    {
        /// <summary>A dimension in pixels: dp by the density, sp by the scaled density, pt, in and mm by the dpi.</summary>
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Px:
                    return value;
                case ComplexUnitType.Dip:
                    return value * metrics.Density;
                case ComplexUnitType.Sp:
                    return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt:
                    return value * metrics.Xdpi / 72f;
                case ComplexUnitType.In:
                    return value * metrics.Xdpi;
                case ComplexUnitType.Mm:
                    return value * metrics.Xdpi / 25.4f;
                default:
                    return 0;
            }
        }
    }
}

namespace AndroidX.Core.Content
{
    /// <summary>
    /// Shares the app's files as content:// URIs: the manifest's provider with that authority names the
    /// xml of its folders (files-path: the app's data folder, cache-path: its cache).
    /// </summary>
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Android.Content.Context context, string authority, Java.IO.File file)
        {
            var paths = PackageManager.ProviderMetaData(authority, "android.support.FILE_PROVIDER_PATHS")
                ?? throw new ArgumentException("Couldn't find meta-data for provider with authority " + authority);
            var data = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            foreach (var root in Android.Content.Res.ResourceTable.Xml(paths).Elements())
            {
                var folder = root.Name.LocalName == "files-path" ? data : root.Name.LocalName == "cache-path" ? Path.Combine(data, "cache") : null;
                if (folder == null)
                {
                    continue;
                }
                folder = Path.GetFullPath(Path.Combine(folder, (string)root.Attribute("path") ?? "."));
                if (file.AbsolutePath.StartsWith(folder.TrimEnd('/') + "/", StringComparison.Ordinal))
                {
                    var relative = file.AbsolutePath.Substring(folder.TrimEnd('/').Length + 1);
                    return Android.Net.Uri.Parse("content://" + authority + "/" + (string)root.Attribute("name") + "/"
                        + string.Join("/", relative.Split('/').Select(Uri.EscapeDataString)));
                }
            }
            throw new ArgumentException("Failed to find configured root that contains " + file.AbsolutePath);
        }
    }
}
