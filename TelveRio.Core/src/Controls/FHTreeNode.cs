/*
 * Extends a tree node so it can carry a Field and a BaseAdapter next to its text, and reports
 * where the node's vertical midpoint lies on the screen. Field and Adapter are plain get/set pairs
 * with no checks.
 */
using System.Drawing;
using System.Windows.Forms;
using TelveRio.Core;
using TelveRio.Core.Adapter;

namespace TelveRio.Core.Controls
{
    public class FHTreeNode : TreeNode
    {
        private Field                   field;
        private BaseAdapter				baseAdapter;

        public FHTreeNode()
            : base()
		{
		}
        
        public int ScreenY
        {
            get 
            { 
                // Bounds are in tree view client coordinates. For example, Y 40 and height 16 give
                // client Y 48, which is then converted to screen Y. TreeView is null until the
                // node is added to a tree.
                Point p = new Point(0, this.Bounds.Location.Y + this.Bounds.Height / 2);
                Point sp = this.TreeView.PointToScreen(p);
                return sp.Y;
            }
        }
        
        public Field Field
        {
            get 
            { 
                return this.field; 
            }
            set 
            { 
                this.field = value; 
            }
        }
        
        public BaseAdapter Adapter
        {
            get 
            { 
                return this.baseAdapter; 
            }
            set 
            { 
                this.baseAdapter = value; 
            }
        }
    }
}
