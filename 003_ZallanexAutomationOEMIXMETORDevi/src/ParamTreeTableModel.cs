/*
 * Holds the parameter table's six columns and indexes its parameter nodes for lookup. Each column
 * gets a renderer that greys out disabled or read-only nodes. After the tree is filled,
 * FinalizePopulate walks it and records each node under a key built from the parameter id and
 * optional field name. FindNode rebuilds the same key, so a parameter-modified notification can
 * find its row and rebuild it through ParamTreeTableModelBuilder.UpdateNode.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditor.Resources;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using _3S.CoDeSys;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{

	class ParamTreeTableModel : DefaultTreeTableModel
	{
		private IBaseDeviceParameterRules _modelChecker;

		public IBaseDeviceParameterRules ModelChecker
		{
			get { return _modelChecker; }
			set { _modelChecker = value; }
		}
	
		/// <summary>
		/// Scans every indexed node in dictionary order and returns the first position match, or
		/// null. It finds nothing before FinalizePopulate has run.
		/// </summary>
		public ParamTreeTableNode GetNodeByPosition(long position)
		{
			foreach(KeyValuePair<string, ParamTreeTableNode> pair in _nodes)
			{
				if(pair.Value.Position == position)
				{
					return pair.Value;
				}
			}

			return null;
		}
		
		/// <summary>
		/// Matches columns by header text against the Value resource string. With the columns
		/// CreateColumns adds, this returns 2.
		/// </summary>
		public int? GetIndexValueColumn()
		{
			for(int idx = 0; idx < ColumnCount;idx++)
			{
				if(Resources.IXMETORDeviceEditor.Value == this.GetColumnName(idx))
				{
					return idx;
				}
			}

			return null;
		}

		public ParamTreeTableModel()
		{
			CreateColumns();
		}
		
		/// <summary>
		/// Keys look like "42" or "42.Min". A later node with the same key replaces the earlier
		/// one, and entries are never removed.
		/// </summary>
		private Dictionary<string, ParamTreeTableNode> _nodes = new Dictionary<string, ParamTreeTableNode>(); 
		
		private void CreateColumns()
		{
			this.AddColumn(
				Resources.IXMETORDeviceEditor.Parameter, 
				HorizontalAlignment.Left, 
				new IconLabelGreyRenderer(false), IconTextBoxTreeTableViewEditor.TextBox, false);
			
			this.AddColumn(Resources.IXMETORDeviceEditor.Type, 
			   HorizontalAlignment.Left, 
			   new LabelGreyRenderer(false), TextBoxTreeTableViewEditor.TextBox, false);
			
			this.AddColumn(Resources.IXMETORDeviceEditor.Value, 
				HorizontalAlignment.Right, 
				new GenericGreyRenderer(), GenericCellTreeTableViewEditor.Silent, true);
			
			this.AddColumn(Resources.IXMETORDeviceEditor.DefaultValue,
			   HorizontalAlignment.Right, 
			   new LabelGreyRenderer(false), TextBoxTreeTableViewEditor.TextBox, false);

			this.AddColumn(Resources.IXMETORDeviceEditor.Unit, 
			   HorizontalAlignment.Left, 
			      new LabelGreyRenderer(false), TextBoxTreeTableViewEditor.TextBox, false);
			
			this.AddColumn(Resources.IXMETORDeviceEditor.Description,HorizontalAlignment.Left, 
			    new LabelGreyRenderer(false), TextBoxTreeTableViewEditor.TextBox, false);



		}

		/// <summary>
		/// Depth-first walk. Nodes that are not parameter nodes, such as the sentinel, are not
		/// stored, but their children are still visited.
		/// </summary>
		private void StoreNodes(ITreeTableNode treeTableNode)
		{
			ParamTreeTableNode ptNode = treeTableNode as ParamTreeTableNode;
			if(ptNode != null)
			{
				addNode(ptNode);
			}
			
			for(int childNum = 0;childNum < treeTableNode.ChildCount;childNum++)
			{
				this.StoreNodes(treeTableNode.GetChild(childNum));
			}
		}

		private void addNode(ParamTreeTableNode node)
		{
			if(node != null)
			{
				string id = node.ParameterId.ToString();
				
				if(node.FieldName != String.Empty)
				{
					id = String.Format("{0}.{1}", id, node.FieldName);
				}
				
				// Indexer assignment overwrites duplicate keys, where Add would throw.
				_nodes[id] = node;
			}
		}
		
		
		/// <summary>
		/// Does nothing when no indexed node matches the parameter and field.
		/// </summary>
		public void modelChecker_parameterModified(IParameter param, string fieldname)
		{
			ParamTreeTableNode node = FindNode(param, fieldname);
			if(node != null)
			{
				RefreshData(node, param, fieldname);
			}			
		}
		
		
		public void RefreshData(ParamTreeTableNode modelNode, IParameter param, string fieldName)
		{
			IDataElement edit = null;
			// An empty field name means the whole parameter. Otherwise the named sub-element is
			// used.
			if(fieldName == String.Empty)
			{
				edit = param;
			}
			else
			{
				edit = param.SubElements[fieldName];
			}
			
			ParamTreeTableModelBuilder.UpdateNode(this, modelNode, edit);
			
		}
		
		/// <summary>
		/// Call this after the tree is filled; until then, FindNode and GetNodeByPosition return
		/// null.
		/// </summary>
		public void FinalizePopulate()
		{
			this.StoreNodes(this.Sentinel);
		}

		/// <summary>
		/// Returns a new list, in dictionary order, so callers can change it without touching the
		/// index.
		/// </summary>
		public List<ParamTreeTableNode> GetNodes()
		{
			List<ParamTreeTableNode> nodes = new List<ParamTreeTableNode>();
			foreach(KeyValuePair<string, ParamTreeTableNode> pair in _nodes)
			{
				nodes.Add(pair.Value);
			}
			
			return nodes;
		}

		public ParamTreeTableNode FindNode(IParameter parameter, string path)
		{
			// Builds the key the same way addNode does. For example, id 42 with path "Min" gives
			// "42.Min".
			string id = parameter.Id.ToString();
			if(path != String.Empty)
			{
				id = String.Format("{0}.{1}", id, path);
			}
			
			if(_nodes.ContainsKey(id))
			{
				return _nodes[id];
			}
			
			return null;
		}
		
		
	}
}
