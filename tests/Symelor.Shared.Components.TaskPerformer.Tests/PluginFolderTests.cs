using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Symelor.Shared.Components.TaskPerformer.Controller;
using Xunit;

namespace Symelor.Shared.Components.TaskPerformer.Tests
{
    /// <summary>
    /// The catalog TaskController makes of each plugin folder. TaskController itself cannot compose
    /// under Mono: MEF reads every member of it, and GetImage returns a WPF ImageSource.
    /// </summary>
    public class PluginFolderTests : IDisposable
    {
        private readonly string _Root = Path.Combine(Path.GetTempPath(), "PluginFolderTests" + Guid.NewGuid().ToString("N"));

        public PluginFolderTests()
        {
            Directory.CreateDirectory(Path.Combine(_Root, "Missing"));
            Directory.CreateDirectory(Path.Combine(_Root, "Plugins", "Broken"));
            Directory.CreateDirectory(Path.Combine(_Root, "Plugins", "Good", "Sub"));

            // Written from another AppDomain, so that none of these assemblies is loaded here.
            var domain = AppDomain.CreateDomain("EmitPlugins", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            domain.SetData("Root", _Root);
            domain.DoCallBack(EmitPlugins);
            AppDomain.Unload(domain);
        }

        public void Dispose()
        {
            Directory.Delete(_Root, true);
        }

        /// <summary>
        /// Good/Sub/EstTestPlugin.dll exports one part under "EstTestPlugin"; Good/EstTestLibrary.dll
        /// exports nothing. Broken/EstTestBroken.dll derives its type from Missing/EstTestMissing.dll,
        /// which is out of reach: a plugin whose library is missing.
        /// </summary>
        private static void EmitPlugins()
        {
            var root = (string)AppDomain.CurrentDomain.GetData("Root");

            var plugin = Define("EstTestPlugin", Path.Combine(root, "Plugins", "Good", "Sub"), typeof(object));
            plugin.Item2.SetCustomAttribute(new CustomAttributeBuilder(typeof(ExportAttribute).GetConstructor(new[] { typeof(string) }), new object[] { "EstTestPlugin" }));
            plugin.Item2.DefineDefaultConstructor(MethodAttributes.Public);
            Save(plugin);
            Save(Define("EstTestLibrary", Path.Combine(root, "Plugins", "Good"), typeof(object)));

            var missing = Define("EstTestMissing", Path.Combine(root, "Missing"), typeof(object));
            Save(missing);
            Save(Define("EstTestBroken", Path.Combine(root, "Plugins", "Broken"), missing.Item2));
        }

        private static Tuple<AssemblyBuilder, TypeBuilder> Define(string name, string folder, Type baseType)
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            var type = assembly.DefineDynamicModule(name, name + ".dll").DefineType(name + ".Part", TypeAttributes.Public, baseType);
            return Tuple.Create(assembly, type);
        }

        private static void Save(Tuple<AssemblyBuilder, TypeBuilder> definition)
        {
            definition.Item2.CreateType();
            definition.Item1.Save(definition.Item1.GetName().Name + ".dll");
        }

        [Fact]
        public void PluginFolderCatalogComposesTheExportsOfEveryDllBelowIt()
        {
            var catalog = new SafeDirectoryCatalog(Path.Combine(_Root, "Plugins", "Good"));
            var container = new CompositionContainer(catalog);

            Assert.Single(catalog.Parts);
            Assert.Equal("EstTestPlugin.Part", container.GetExportedValues<object>("EstTestPlugin").Single().GetType().FullName);
        }

        /// <summary>
        /// TaskController reports the folder by the FileName of this exception.
        /// </summary>
        [Fact]
        public void PluginFolderWithUnloadableDllFailsNamingTheFolder()
        {
            var folder = Path.Combine(_Root, "Plugins", "Broken");

            var exception = Assert.Throws<FileLoadException>(() => new SafeDirectoryCatalog(folder));

            Assert.Equal(folder, exception.FileName);
        }
    }
}
