/*
 * Picks the text colour for generic-cell tree-table cells showing parameter nodes: disabled
 * editable nodes and non-editable leaf nodes are light grey, everything else black.
 */
using _3S.CoDeSys.Controls.Controls;
using System.Drawing;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
	class GenericGreyRenderer : GenericCellTreeTableViewRenderer
	{	
		protected override Brush GetForeColorBrush(TreeTableViewNode node, int columnIndex)
		{
			ParamTreeTableNode modelNode = node.View.GetModelNode(node) as ParamTreeTableNode;
			if(modelNode == null)
			{
				return base.GetForeColorBrush(node,columnIndex);
			}
			// Editable but disabled gives grey. Non-editable gives grey only without children, so
			// read-only group nodes stay black.
			if((!modelNode.Editable || !modelNode.IsEnable()) && (modelNode.Editable || !modelNode.HasChildren))
			{
				return new SolidBrush(Color.LightGray);
			}
			return new SolidBrush(Color.Black);
		}
	}
}
