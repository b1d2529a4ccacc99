using Newtonsoft.Json.Linq;
using System.Drawing.Printing;
using System.Windows.Forms;
namespace WebPrinter
{
    public enum TextAlign { LEFT, CENTER, RIGHT }
    public enum TextAlignRotated
    {
        TOPLEFT,
        TOPRIGHT,
        BOTTOMLEFT,
        BOTTOMRIGHT
    }
}
