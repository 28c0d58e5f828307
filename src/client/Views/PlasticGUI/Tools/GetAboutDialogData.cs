using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace PlasticGui.WorkspaceWindow
{
  public class GetAboutDialogData
  {
    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison",
    MessageId = "System.String.IndexOf(System.String)",
    Justification = "We just need to check if the system contains (build)")]
    public static string CopyrightLabelText()
    {
      return PlasticLocalization.GetString(
          PlasticLocalization.Name.CopyrightTextFormat, DateTime.Now.Year.ToString());
    }

    public static string ReleaseNotesLink()
    {
      return PlasticLocalization.GetString(
          PlasticLocalization.Name.ReleaseNotesUrlPreffix) + PlasticSCMVersion();
    }

    public static string PlasticSCMVersion()
    {
      return Assembly.GetExecutingAssembly().GetName().
          Version.ToString();
    }

    [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison",
    MessageId = "System.String.IndexOf(System.String)",
    Justification = "We just need to check if the system contains (build)")]
    public static string ReleaseName()
    {
      // Returns an empty string when the product attribute or its value is missing. Otherwise
      // everything from "(build" on is cut and the rest trimmed, so "Tool (build 42)" becomes
      // "Tool".
      AssemblyProductAttribute productAttr = GetAttribute<AssemblyProductAttribute>();

      if (productAttr == null || productAttr.Product == null)
        return string.Empty;

      int productFromAttr = productAttr.Product.IndexOf("(build");
      if (productFromAttr == -1)
        return productAttr.Product;

      return productAttr.Product.Substring(0, productFromAttr).Trim();
    }

    /// <summary>
    /// Returns the first non-inherited attribute of type T on the executing assembly, or null when
    /// none is declared.
    /// </summary>
    static T GetAttribute<T>() where T : System.Attribute
    {
      T[] atts = (T[])Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);

      return atts.Length == 0 ? default(T) : atts[0];
    }
  }
}
