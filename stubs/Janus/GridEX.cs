// Stand-in for Janus.Windows.GridEX, which no registry serves: a working grid built on Windows
// Forms' DataGrid, with the members that LabShed calls. Settings that are only looks are kept
// as plain properties.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Janus.Windows.GridEX
{
	public enum InheritableBoolean { Default, True, False }
	public enum ButtonAppearance { Regular }
	public enum GridLines { Both }
	public enum GroupMode { Collapsed }
	public enum GroupRowVisualStyle { UseControlStyle }
	public enum VisualStyle { VS2005 }

	public class GridEXLayout
	{
		public string LayoutString { get; set; }
	}

	public class GridEXEditorsControlStyle
	{
		public ButtonAppearance ButtonAppearance { get; set; }
	}

	public class GridEXWatermarkImage
	{
		public int Alpha { get; set; }
		public Image Image { get; set; }
		public ContentAlignment ImageAlign { get; set; }
	}

	public class GridEX : DataGrid
	{
		private GridEXLayout designTimeLayout;
		private DataTable table;

		public InheritableBoolean AllowAddNew { get; set; }
		public InheritableBoolean AllowDelete { get; set; }
		public bool ColumnAutoResize { get; set; }
		public GridEXEditorsControlStyle EditorsControlStyle { get; } = new GridEXEditorsControlStyle();
		public bool EmptyRows { get; set; }
		public int FrozenColumns { get; set; }
		public GridLines GridLines { get; set; }
		public bool GroupByBoxVisible { get; set; }
		public GroupMode GroupMode { get; set; }
		public GroupRowVisualStyle GroupRowVisualStyle { get; set; }
		public bool RecordNavigator { get; set; }
		public InheritableBoolean RepeatHeaders { get; set; }
		public InheritableBoolean RowHeaders { get; set; }
		public VisualStyle VisualStyle { get; set; }
		public GridEXWatermarkImage WatermarkImage { get; } = new GridEXWatermarkImage();

		public event EventHandler RecordAdded;
		public event EventHandler RecordUpdated;
		public event EventHandler RecordsDeleted;

		/// <summary>
		/// Each column of the layout's root table becomes a column of the grid, with its caption
		/// and width; hidden columns are left out.
		/// </summary>
		public GridEXLayout DesignTimeLayout
		{
			get { return designTimeLayout; }
			set
			{
				designTimeLayout = value;
				XmlDocument layout = new XmlDocument();
				layout.LoadXml(value.LayoutString);
				XmlNode rootTable = layout.SelectSingleNode("//RootTable");
				DataGridTableStyle style = new DataGridTableStyle();
				style.MappingName = rootTable["Key"].InnerText;
				foreach (XmlNode column in rootTable["Columns"].ChildNodes)
				{
					if (column["Visible"] != null && column["Visible"].InnerText == "False")
						continue;
					DataGridTextBoxColumn columnStyle = new DataGridTextBoxColumn();
					columnStyle.MappingName = column["DataMember"].InnerText;
					columnStyle.HeaderText = column["Caption"].InnerText;
					columnStyle.Width = int.Parse(column["Width"].InnerText);
					columnStyle.NullText = string.Empty;
					style.GridColumnStyles.Add(columnStyle);
				}
				TableStyles.Clear();
				TableStyles.Add(style);
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (table != null)
				return;
			table = ((DataView)ListBindingHelper.GetList(DataSource, DataMember)).Table;
			table.RowChanged += new DataRowChangeEventHandler(table_RowChanged);
			table.RowDeleted += new DataRowChangeEventHandler(table_RowChanged);
			BeginInvoke((MethodInvoker)SelectNewRow);
		}

		/// <summary>
		/// Mono's DataGrid starts editing an empty list outside its new row, where what is typed
		/// is lost; moving to the cell again makes it the new row.
		/// </summary>
		private void SelectNewRow()
		{
			if (table.DefaultView.Count == 0)
			{
				EndEdit(TableStyles[0].GridColumnStyles[0], 0, true);
				CurrentCell = new DataGridCell(0, 0);
			}
		}

		/// <summary>
		/// Reported after the table has taken the change, and only while the table still holds
		/// such a pending change, so that loading or accepting rows reports nothing and a handler
		/// may refill the table.
		/// </summary>
		private void table_RowChanged(object sender, DataRowChangeEventArgs e)
		{
			if (e.Action == DataRowAction.Add)
				Post(RecordAdded, DataRowState.Added);
			else if (e.Action == DataRowAction.Change)
				Post(RecordUpdated, DataRowState.Modified);
			else if (e.Action == DataRowAction.Delete)
				Post(RecordsDeleted, DataRowState.Deleted);
		}

		private void Post(EventHandler handler, DataRowState state)
		{
			BeginInvoke((MethodInvoker)delegate
			{
				if (handler != null && table.GetChanges(state) != null)
					handler(this, EventArgs.Empty);
			});
		}

		/// <summary>
		/// A change that the table refuses (a delete by the Del key, among others) is shown to
		/// the person instead of ending the program.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			try
			{
				return base.ProcessDialogKey(keyData);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return true;
			}
		}
	}
}
