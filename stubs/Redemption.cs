// Stand-in declarations for the Redemption COM library (Redemption.dll), which cannot be had here.
// IRDOSession and its event delegates name these two interfaces; no member of them is called.
namespace Redemption
{
    public interface RDOFolder
    {
    }

    public interface RDOSelectFoldersDialog
    {
    }
}
