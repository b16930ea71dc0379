/*
 * Tests where AssemblyReferenceResolver finds an assembly file. The constructor builds a temporary
 * tree: a framework folder with one DLL, a WPF subfolder holding another, and a base/libs folder
 * with a third. The files are empty, since only their paths are resolved. The resolver gets the
 * search path "libs", the framework folder and the base folder. Going by the tests, it checks in
 * turn: an existing full path, a loaded assembly's name, the framework folder and its subfolders,
 * then the search paths relative to the base folder or to a given base file path.
 */
using System;
using System.IO;
using Xunit;

namespace Veldevik.Common.Tests
{
    public class AssemblyReferenceResolverTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "resolver-" + Guid.NewGuid().ToString("N"));
        readonly string framework;

        public AssemblyReferenceResolverTests()
        {
            framework = Path.Combine(root, "framework");
            Directory.CreateDirectory(Path.Combine(framework, "WPF"));
            Directory.CreateDirectory(Path.Combine(root, "base", "libs"));
            File.WriteAllText(Path.Combine(framework, "Frame.Xml.dll"), "");
            File.WriteAllText(Path.Combine(framework, "WPF", "Presentation.dll"), "");
            File.WriteAllText(Path.Combine(root, "base", "libs", "Searched.dll"), "");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        AssemblyReferenceResolver CreateResolver()
        {
            return new AssemblyReferenceResolver(new[] { "libs" }, framework, Path.Combine(root, "base"));
        }

        [Fact]
        public void ResolvesInOrderOfPlaces()
        {
            var resolver = CreateResolver();
            // The test assembly loads this library, so both its own path and its bare name resolve
            // to that file.
            string ownFile = typeof(AssemblyReferenceResolver).Assembly.Location;

            Assert.Equal(ownFile, resolver.ResolveReference(ownFile, null));
            Assert.Equal(ownFile, resolver.ResolveReference("Veldevik.Common", null));
            Assert.Equal(Path.Combine(framework, "Frame.Xml.dll"), resolver.ResolveReference("Frame.Xml", null));
            // Found in a subfolder of the framework folder, with the name given with its .dll
            // extension.
            Assert.Equal(Path.Combine(framework, "WPF", "Presentation.dll"), resolver.ResolveReference("Presentation.dll", null));
            Assert.Equal(Path.Combine(root, "base", "libs", "Searched.dll"), resolver.ResolveReference("Searched", null));
        }

        [Fact]
        public void RelativeSearchPathFollowsTheBaseFilePath()
        {
            var other = Path.Combine(root, "other");
            Directory.CreateDirectory(Path.Combine(other, "libs"));
            File.WriteAllText(Path.Combine(other, "libs", "Searched.dll"), "");

            // A non-null second argument takes the place of the base folder for the relative
            // "libs" path.
            Assert.Equal(Path.Combine(other, "libs", "Searched.dll"), CreateResolver().ResolveReference("Searched", other));
        }

        [Fact]
        public void NothingFoundGivesEmptyOrThrows()
        {
            var resolver = CreateResolver();
            // The path-returning method yields an empty string when nothing is found. The
            // name-returning one throws exactly Exception, since Assert.Throws does not accept
            // subclasses.
            Assert.Equal(string.Empty, resolver.ResolveReference(Path.Combine(root, "Missing.dll"), null));
            Assert.Equal(string.Empty, resolver.ResolveReference("Missing", null));
            Assert.Throws<Exception>(() => resolver.ResolveReferenceAssemblyName("Missing", null));
        }

        [Fact]
        public void AssemblyNameOfALoadedAssembly()
        {
            Assert.Equal("Veldevik.Common", CreateResolver().ResolveReferenceAssemblyName("Veldevik.Common", null).Name);
        }
    }
}
