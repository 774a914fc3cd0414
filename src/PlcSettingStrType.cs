/*
 * Declares three kinds of setting string: input, output and combo.
 */
using System.Windows.Forms;

namespace Autodesk.Ace.AceMigrationUtil
{
    enum PlcSettingStrType
    {
        IntputStr,
        OutputStr,
        ComboStr,
    }
}
