// Stand-in for the Office core types (Microsoft.Office.Core), which are not served: the enums
// that the add-in names.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue = -1
    }

    public enum MsoShapeType
    {
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionRight = 2
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNoChange = 1
    }
}
