/*
 * A PropertyGrid subclass whose constructor adds nothing of its own.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace TelveRio.Core.Controls
{
    public class FHPropertyGrid : PropertyGrid
    {
        public FHPropertyGrid()
        {
        }
    }
}
