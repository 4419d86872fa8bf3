/*
 * Gives label cells with an icon the same grey or black text rule that the generic renderer uses
 * for parameter nodes. Any other node falls back to the base colour.
 */
using _3S.CoDeSys.Controls.Controls;
using System.Drawing;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
	class IconLabelGreyRenderer : IconLabelTreeTableViewRenderer
	{
		/// <summary>
		/// pathEllipses is only handed to the base renderer.
		/// </summary>
		public IconLabelGreyRenderer(bool pathEllipses) : base(pathEllipses)
		{
		}
		
		protected override Brush GetForeColorBrush(TreeTableViewNode node, int columnIndex)
		{
			ParamTreeTableNode modelNode = node.View.GetModelNode(node) as ParamTreeTableNode;
			if(modelNode == null)
			{
				return base.GetForeColorBrush(node,columnIndex);
			}
			// Example: a non-editable node with children fails the second test and is drawn black.
			if((!modelNode.Editable || !modelNode.IsEnable()) && (modelNode.Editable || !modelNode.HasChildren))
			{
				return new SolidBrush(Color.LightGray);
			}
			return new SolidBrush(Color.Black);
		}
	}
}
