/*
 * Checks source files and the built assembly for lookups that only fail at run time. Every XAML
 * resource reference must have a matching x:Key, every RDLC report parameter must carry a Prompt
 * element, and the first-run help must be embedded as RTF. The XAML and report checks read files
 * under the src folder found by SourceFolder, and each one collects all offenders so that a
 * failure lists them together.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace Postbook.Tests
{
    /// <summary>
    /// What the build can't see: XAML resource keys are looked up when a window is built, report parameters when a report is set up, embedded files when a window opens.
    /// </summary>
    public class RunTimeLookupTests
    {
        public static string SourceFolder
        {
            get
            {
                // Walks up from the test assembly's folder until one holds src/App.xaml; if no
                // ancestor does, Parent becomes null and reading FullName throws.
                DirectoryInfo folder = new DirectoryInfo(Path.GetDirectoryName(typeof(RunTimeLookupTests).Assembly.Location));
                while (!File.Exists(Path.Combine(folder.FullName, "src", "App.xaml")))
                    folder = folder.Parent;
                return Path.Combine(folder.FullName, "src");
            }
        }

        [Fact]
        public void EveryResourceKeyIsDefinedInItsFileOrTheApplication()
        {
            string application = File.ReadAllText(Path.Combine(SourceFolder, "App.xaml"));
            // Matches {StaticResource Key} or {DynamicResource ResourceKey=Key} and captures the
            // key up to a brace, comma or whitespace, so {StaticResource AccentBrush} yields
            // AccentBrush. References whose key is itself a nested markup extension do not match
            // and are not checked.
            var missing = from file in Directory.GetFiles(SourceFolder, "*.xaml", SearchOption.AllDirectories)
                          let text = File.ReadAllText(file)
                          from Match use in Regex.Matches(text, @"\{(?:Static|Dynamic)Resource\s+(?:ResourceKey=)?([^{},\s]+)\}")
                          let key = "x:Key=\"" + use.Groups[1].Value + "\""
                          where !text.Contains(key) && !application.Contains(key)
                          select Path.GetFileName(file) + ": " + use.Groups[1].Value;
            // A key counts as defined when the literal text x:Key="Key" appears anywhere in the
            // same file or in App.xaml, whatever element carries it.
            Assert.Empty(missing);
        }

        [Fact]
        public void FirstRunSetupHelpIsEmbedded()
        {
            // WindowFirstRunSetup loads it into its RichTextBox
            using (Stream stream = typeof(Common).Assembly.GetManifestResourceStream("Postbook.firstrunsetup.rtf"))
                Assert.StartsWith("{\\rtf1", new StreamReader(stream).ReadLine());
        }

        [Fact]
        public void EveryReportParameterCanBeSetFromCode()
        {
            // Elements are matched by local name, so the check does not depend on the RDL
            // namespace a report uses; each parameter without a Prompt child is reported as "file:
            // parameter name".
            var readOnly = from file in Directory.GetFiles(Path.Combine(SourceFolder, "Templates", "Reports"), "*.rdlc")
                           from parameter in XDocument.Load(file).Descendants().Where(element => element.Name.LocalName == "ReportParameter")
                           where !parameter.Elements().Any(element => element.Name.LocalName == "Prompt")
                           select Path.GetFileName(file) + ": " + parameter.Attribute("Name").Value;
            Assert.Empty(readOnly);
        }
    }
}
