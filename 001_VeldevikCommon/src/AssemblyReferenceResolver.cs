/*
 * Resolves an assembly reference string to a file path by trying, in order, an existing rooted
 * path, an assembly already loaded in the current AppDomain with that simple name, the framework
 * directory, its WPF subdirectory, and then each search path. The protected virtual overload holds
 * this whole search order, so a subclass can replace it; both public methods go through it.
 * ResolveReference passes back its path, with an empty string meaning nothing was found, while
 * ResolveReferenceAssemblyName throws in that case and loads the file only when no loaded assembly
 * matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

namespace Veldevik.Common
{
    public class AssemblyReferenceResolver
    {
        string baseDirectory;
        string frameworkPath; // The Directory where the framework assemblies can be located.
        IList<string> searchPaths; // SearchPaths that should be searched for referenced assemblies.

        public AssemblyReferenceResolver(IEnumerable<string> searchPaths, string frameworkPath, string baseDirectory)
        {
            this.baseDirectory = baseDirectory;
            // The sequence is copied into a list, so later changes to the caller's collection do
            // not change the search; a null sequence throws here.
            this.searchPaths = searchPaths.ToList();
            this.frameworkPath = frameworkPath;
        }

        public string BaseDirectory
        {
            get
            {
                return baseDirectory;
            }
        }

        public string FrameworkPath
        {
            get
            {
                return frameworkPath;
            }
        }

        public IList<string> SearchPaths
        {
            get
            {
                return searchPaths;
            }
        }

        public string ResolveReference(string reference, string baseFilePath)
        {
            Assembly assembly;
            return ResolveReference(reference, baseFilePath, out assembly);
        }

        public AssemblyName ResolveReferenceAssemblyName(string reference, string baseFilePath)
        {
            Assembly assembly;
            var path = ResolveReference(reference, baseFilePath, out assembly);
            // An empty path means every location in the search order failed.
            if (String.IsNullOrEmpty(path))
                throw new Exception(String.Format(
                    "Assembly {0} not found. BasePath: {1}.", reference ?? "<null>", baseFilePath ?? "<null>"));

            // The out assembly is set only when a loaded assembly matched by name; otherwise the
            // found file is loaded with LoadFrom to read its name.
            if (assembly == null)
                assembly = Assembly.LoadFrom(path);

            return assembly != null ? assembly.GetName() : null;
        }

        protected Assembly GetAssemblyReference(string reference)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Matches the simple name exactly and case-sensitively, and the first loaded match
                // wins, so a reference such as "Foo.dll" or a full display name never matches
                // here.
                if (a.GetName().Name == reference)
                {
                    return a;
                }
            }
            return null;
        }

        protected virtual string ResolveReference(string reference, string baseFilePath, out Assembly assembly)
        {
            assembly = null;
            if (Path.IsPathRooted(reference))
            {
                // A rooted path that does not exist is not rejected; the same string goes on to
                // the other searches.
                if (new FileInfo(reference).Exists) return reference;
            }
            assembly = GetAssemblyReference(reference);
            if (assembly != null) return assembly.Location;

            string path;
            path = System.IO.Path.GetFullPath(frameworkPath);
            string finalPath;
            // The extension check ignores case, so "Foo.DLL" is kept as is, while "System.Xml" has
            // the extension ".Xml" and becomes "System.Xml.dll".
            finalPath = System.IO.Path.Combine(path, string.Compare(System.IO.Path.GetExtension(reference), ".dll", true) == 0 ? reference : reference + ".dll");
            if (new FileInfo(finalPath).Exists) return finalPath;

            path = System.IO.Path.Combine(System.IO.Path.GetFullPath(frameworkPath), "WPF");
            finalPath = System.IO.Path.Combine(path, string.Compare(System.IO.Path.GetExtension(reference), ".dll", true) == 0 ? reference : reference + ".dll");
            if (new FileInfo(finalPath).Exists) return finalPath;

            // Relative search paths are taken from the caller's base path, or from the
            // constructor's base directory when none is given.
            if (string.IsNullOrEmpty(baseFilePath)) baseFilePath = this.baseDirectory;
            if (searchPaths != null)
            {
                foreach (var searchPath in searchPaths)
                {
                    path = Path.IsPathRooted(searchPath) ? searchPath : System.IO.Path.Combine(baseFilePath, searchPath);
                    finalPath = System.IO.Path.Combine(path, string.Compare(System.IO.Path.GetExtension(reference), ".dll", true) == 0 ? reference : reference + ".dll");
                    if (new FileInfo(finalPath).Exists) return finalPath;
                }
            }
            // Empty string rather than null signals that the reference was not found.
            return string.Empty;
        }
    }
}
