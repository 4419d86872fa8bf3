/*
 * Gives plain label cells the grey-or-black text rule shared by the other parameter renderers.
 * Nodes that are not parameter nodes keep the base colour.
 */
using _3S.CoDeSys.Controls.Controls;
using System.Drawing;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
	class LabelGreyRenderer : LabelTreeTableViewRenderer
	{
		/// <summary>
		/// pathEllipses is passed through unchanged.
		/// </summary>
		public LabelGreyRenderer(bool pathEllipses) : base(pathEllipses)
		{
		}
		
		protected override Brush GetForeColorBrush(TreeTableViewNode node, int columnIndex)
		{
			ParamTreeTableNode modelNode = node.View.GetModelNode(node) as ParamTreeTableNode;
			if(modelNode == null)
			{
				return base.GetForeColorBrush(node,columnIndex);
			}
			// An editable, enabled node fails the first test and is drawn black.
			if((!modelNode.Editable || !modelNode.IsEnable()) && (modelNode.Editable || !modelNode.HasChildren))
			{
				return new SolidBrush(Color.LightGray);
			}
			return new SolidBrush(Color.Black);
		}
	}
}
