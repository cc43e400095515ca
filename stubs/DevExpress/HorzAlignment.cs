// Stand-in for DevExpress.Utils.HorzAlignment (DevExpress is not served by NuGet): the one member ExpXML passes.
namespace DevExpress.Utils
{
    public enum HorzAlignment
    {
        Default
    }
}
