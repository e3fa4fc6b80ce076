// Stand-in for Microsoft.ReportViewer.WinForms (Microsoft's report viewer; not served by NuGet here): the viewer
// renders .rdlc reports, which can't be had here, so this one renders nothing and only keeps what it is given
// (report definition, parameters, data sources, display and zoom settings, export formats shown).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum DisplayMode { Normal, PrintLayout }

    public enum ZoomMode { FullPage, PageWidth, Percent }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Values = new List<string> { value };
        }

        public string Name { get; set; }

        public List<string> Values { get; }
    }

    public class ReportDataSource
    {
        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class RenderingExtension
    {
        private bool m_isVisible = true; // read and set by name, as in the real library

        internal RenderingExtension(string name) => Name = name;

        public string Name { get; }

        public bool Visible => m_isVisible;
    }

    public abstract class Report
    {
        private readonly RenderingExtension[] renderingExtensions =
            new[] { "Excel", "EXCELOPENXML", "IMAGE", "PDF", "WORD", "WORDOPENXML" }.Select(name => new RenderingExtension(name)).ToArray();

        public string DisplayName { get; set; }

        public RenderingExtension[] ListRenderingExtensions() => renderingExtensions;
    }

    public class LocalReport : Report
    {
        private readonly Dictionary<string, ReportParameter> parameters = new Dictionary<string, ReportParameter>();

        private string reportDefinition;

        public string ReportPath { get; set; }

        public bool EnableHyperlinks { get; set; }

        public Collection<ReportDataSource> DataSources { get; } = new Collection<ReportDataSource>();

        public void LoadReportDefinition(TextReader reportDefinition) => this.reportDefinition = reportDefinition.ReadToEnd();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (ReportParameter parameter in parameters)
            {
                this.parameters[parameter.Name] = parameter;
            }
        }
    }

    public class ReportViewer : Control
    {
        private DisplayMode displayMode;

        public LocalReport LocalReport { get; } = new LocalReport();

        public bool ShowExportButton { get; set; } = true;

        public ZoomMode ZoomMode { get; set; }

        public int ZoomPercent { get; set; } = 100;

        public void SetDisplayMode(DisplayMode mode) => displayMode = mode;
    }
}
