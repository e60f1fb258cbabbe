/*
 * Shows the software titles from an OleDb database in an editable grid and writes the user's edits
 * back to it. Bind opens the connection, refills the typed table and closes the connection. Grid
 * add, update and delete events send deleted and modified rows first, then added rows. Row hooks
 * attached at load reject blank or duplicate names and block deleting software used by current or
 * future appointments. The shared validate flag lets Bind's fill skip those checks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using System.Data.OleDb;

namespace LabShed
{
	public class ctlSoftwares : System.Windows.Forms.UserControl
	{
		private Janus.Windows.GridEX.GridEX gridEX1;
		private System.Data.OleDb.OleDbDataAdapter SoftwaresAdapter;
		private System.Data.OleDb.OleDbCommand oleDbDeleteCommand1;
		private System.Data.OleDb.OleDbConnection OleCon;
		private System.Data.OleDb.OleDbCommand oleDbInsertCommand1;
		private System.Data.OleDb.OleDbCommand oleDbSelectCommand1;
		private System.Data.OleDb.OleDbCommand oleDbUpdateCommand1;
		private SettingDataset settingDataset1;
		/// <summary>
		/// When false, the grid save handler and the RowChanging check return at once; Bind clears
		/// it for the fill and restores it in finally.
		/// </summary>
		private bool validate=true;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ctlSoftwares()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		public void Bind()
		{
			try
			{
				validate=false;
				if(OleCon.State==ConnectionState.Closed)
				{
					OleCon.ConnectionString=Utility.GetAccessConnection().ConnectionString;
					OleCon.Open();
				}
				// Clearing first makes a rebind replace the held rows rather than add to them.
				settingDataset1.tblSoftware.Rows.Clear();
				SoftwaresAdapter.Fill(settingDataset1.tblSoftware);
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				validate=true;
				// Closes even when the connection was opened by a caller, so callers must not
				// expect it to stay open.
				OleCon.Close();
			}
		}
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			Janus.Windows.GridEX.GridEXLayout gridEX1_Layout_0 = new Janus.Windows.GridEX.GridEXLayout();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ctlSoftwares));
			this.gridEX1 = new Janus.Windows.GridEX.GridEX();
			this.settingDataset1 = new SettingDataset();
			this.SoftwaresAdapter = new System.Data.OleDb.OleDbDataAdapter();
			this.oleDbDeleteCommand1 = new System.Data.OleDb.OleDbCommand();
			this.OleCon = new System.Data.OleDb.OleDbConnection();
			this.oleDbInsertCommand1 = new System.Data.OleDb.OleDbCommand();
			this.oleDbSelectCommand1 = new System.Data.OleDb.OleDbCommand();
			this.oleDbUpdateCommand1 = new System.Data.OleDb.OleDbCommand();
			((System.ComponentModel.ISupportInitialize)(this.gridEX1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.settingDataset1)).BeginInit();
			this.SuspendLayout();
			// 
			// gridEX1
			// 
			this.gridEX1.AllowAddNew = Janus.Windows.GridEX.InheritableBoolean.True;
			this.gridEX1.AllowDelete = Janus.Windows.GridEX.InheritableBoolean.True;
			this.gridEX1.ColumnAutoResize = true;
			this.gridEX1.DataMember = "tblSoftware";
			this.gridEX1.DataSource = this.settingDataset1;
			gridEX1_Layout_0.LayoutString = "<GridEXLayoutData><RootTable><Caption>tblSoftware</Caption><Columns Collection=\"t" +
				"rue\"><Column0 ID=\"SoftwareId\"><Caption>SoftwareId</Caption><TypeNameEmptyStringVa" +
				"lue>NULL</TypeNameEmptyStringValue><EmptyStringValue /><DataMember>SoftwareId</D" +
				"ataMember><Key>SoftwareId</Key><Position>0</Position><Visible>False</Visible><Wi" +
				"dth>298</Width></Column0><Column1 ID=\"SoftwareName\"><Caption>Software Name</Cap" +
				"tion><DataMember>SoftwareName</DataMember><Key>SoftwareName</Key><Position>1</Po" +
				"sition><Width>596</Width></Column1></Columns><GroupCondition ID=\"\" /><Key>tblSoft" +
				"ware</Key></RootTable></GridEXLayoutData>";
			this.gridEX1.DesignTimeLayout = gridEX1_Layout_0;
			this.gridEX1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridEX1.EditorsControlStyle.ButtonAppearance = Janus.Windows.GridEX.ButtonAppearance.Regular;
			this.gridEX1.EmptyRows = true;
			this.gridEX1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.gridEX1.FrozenColumns = 1;
			this.gridEX1.GridLines = Janus.Windows.GridEX.GridLines.Both;
			this.gridEX1.GroupByBoxVisible = false;
			this.gridEX1.GroupMode = Janus.Windows.GridEX.GroupMode.Collapsed;
			this.gridEX1.GroupRowVisualStyle = Janus.Windows.GridEX.GroupRowVisualStyle.UseControlStyle;
			this.gridEX1.Location = new System.Drawing.Point(0, 0);
			this.gridEX1.Name = "gridEX1";
			this.gridEX1.RecordNavigator = true;
			this.gridEX1.RepeatHeaders = Janus.Windows.GridEX.InheritableBoolean.False;
			this.gridEX1.RowHeaders = Janus.Windows.GridEX.InheritableBoolean.True;
			this.gridEX1.Size = new System.Drawing.Size(616, 472);
			this.gridEX1.TabIndex = 2;
			this.gridEX1.VisualStyle = Janus.Windows.GridEX.VisualStyle.VS2005;
			this.gridEX1.WatermarkImage.Alpha = 35;
			this.gridEX1.WatermarkImage.Image = ((System.Drawing.Image)(resources.GetObject("gridEX1.WatermarkImage.Image")));
			this.gridEX1.WatermarkImage.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.gridEX1.RecordAdded += new System.EventHandler(this.gridEX1_RecordUpdated);
			this.gridEX1.RecordUpdated += new System.EventHandler(this.gridEX1_RecordUpdated);
			this.gridEX1.RecordsDeleted += new System.EventHandler(this.gridEX1_RecordUpdated);
			// 
			// settingDataset1
			// 
			this.settingDataset1.DataSetName = "SettingDataset";
			this.settingDataset1.Locale = new System.Globalization.CultureInfo("en-US");
			// 
			// SoftwaresAdapter
			// 
			this.SoftwaresAdapter.DeleteCommand = this.oleDbDeleteCommand1;
			this.SoftwaresAdapter.InsertCommand = this.oleDbInsertCommand1;
			this.SoftwaresAdapter.SelectCommand = this.oleDbSelectCommand1;
			this.SoftwaresAdapter.TableMappings.AddRange(new System.Data.Common.DataTableMapping[] {
                                                                                                                                                    new System.Data.Common.DataTableMapping("Table", "tblSoftware", new System.Data.Common.DataColumnMapping[] {
                                                                                                                                                                                                                                                                    new System.Data.Common.DataColumnMapping("SoftwareId", "SoftwareId"),
                                                                                                                                                                                                                                                                    new System.Data.Common.DataColumnMapping("SoftwareName", "SoftwareName")})});
			this.SoftwaresAdapter.UpdateCommand = this.oleDbUpdateCommand1;
			// 
			// oleDbDeleteCommand1
			// 
			this.oleDbDeleteCommand1.CommandText = @"DELETE FROM tblSoftware WHERE (SoftwareId = ?) AND (SoftwareName = ? OR ? IS NULL AND SoftwareName IS NULL)";
			this.oleDbDeleteCommand1.Connection = this.OleCon;
			this.oleDbDeleteCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("Original_SoftwareId", System.Data.OleDb.OleDbType.Integer, 0, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SoftwareId", System.Data.DataRowVersion.Original, null));
			this.oleDbDeleteCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("Original_SoftwareName", System.Data.OleDb.OleDbType.VarWChar, 200, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SoftwareName", System.Data.DataRowVersion.Original, null));
			this.oleDbDeleteCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("Original_SoftwareName1", System.Data.OleDb.OleDbType.VarWChar, 200, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SoftwareName", System.Data.DataRowVersion.Original, null));
			// 
			// oleDbInsertCommand1
			// 
			this.oleDbInsertCommand1.CommandText = "INSERT INTO tblSoftware(SoftwareName) VALUES (?)";
			this.oleDbInsertCommand1.Connection = this.OleCon;
			this.oleDbInsertCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("SoftwareName", System.Data.OleDb.OleDbType.VarWChar, 200, "SoftwareName"));
			// 
			// oleDbSelectCommand1
			// 
			this.oleDbSelectCommand1.CommandText = "SELECT SoftwareId, SoftwareName FROM tblSoftware";
			this.oleDbSelectCommand1.Connection = this.OleCon;
			// 
			// oleDbUpdateCommand1
			// 
			this.oleDbUpdateCommand1.CommandText = "UPDATE tblSoftware SET SoftwareName = ? WHERE (SoftwareId = ?) AND (SoftwareName =" +
				" ? OR ? IS NULL AND SoftwareName IS NULL)";
			this.oleDbUpdateCommand1.Connection = this.OleCon;
			this.oleDbUpdateCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("SoftwareName", System.Data.OleDb.OleDbType.VarWChar, 200, "SoftwareName"));
			this.oleDbUpdateCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("Original_SoftwareId", System.Data.OleDb.OleDbType.Integer, 0, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SoftwareId", System.Data.DataRowVersion.Original, null));
			this.oleDbUpdateCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("Original_SoftwareName", System.Data.OleDb.OleDbType.VarWChar, 200, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SoftwareName", System.Data.DataRowVersion.Original, null));
			this.oleDbUpdateCommand1.Parameters.Add(new System.Data.OleDb.OleDbParameter("Original_SoftwareName1", System.Data.OleDb.OleDbType.VarWChar, 200, System.Data.ParameterDirection.Input, false, ((System.Byte)(0)), ((System.Byte)(0)), "SoftwareName", System.Data.DataRowVersion.Original, null));
			// 
			// ctlSoftwares
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.gridEX1});
			this.Name = "ctlSoftwares";
			this.Size = new System.Drawing.Size(616, 472);
			this.Load += new System.EventHandler(this.ctlSoftwares_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridEX1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.settingDataset1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Wired to RecordAdded, RecordUpdated and RecordsDeleted alike, so every grid edit saves
		/// at once.
		/// </summary>
		private void gridEX1_RecordUpdated(object sender, System.EventArgs e)
		{
			try
			{
				if(!validate)
					return;
				if(OleCon.State==ConnectionState.Closed)
					OleCon.Open();
				// GetChanges returns null when no row is in the requested states, hence the null
				// check before Update.
				System.Data.DataTable tempTable=settingDataset1.tblSoftware.GetChanges(System.Data.DataRowState.Deleted | System.Data.DataRowState.Modified);
				if(tempTable!=null && tempTable.Rows.Count>0)
				{
					SoftwaresAdapter.Update(tempTable);
				}
				tempTable=settingDataset1.tblSoftware.GetChanges(System.Data.DataRowState.Added);
				if(tempTable!=null && tempTable.Rows.Count>0)
				{
					SoftwaresAdapter.Update(tempTable);
					// The insert command sends only SoftwareName, so a reload is the only way the
					// new rows get their stored SoftwareId.
					Bind();
				}
				// Updating the GetChanges copies leaves the source rows pending, so without this
				// the same changes would be sent again on the next event.
				settingDataset1.tblSoftware.AcceptChanges();
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				OleCon.Close();
			}
		}

		/// <summary>
		/// Throwing here cancels the delete, and the message reaches the grid's error handling.
		/// ExecuteScalar returns null when no appointment ending now or later uses this SoftwareId.
		/// </summary>
		private void tblSoftware_RowDeleting(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if(OleCon.State==ConnectionState.Closed)
				OleCon.Open();
			System.Data.OleDb.OleDbCommand usageCommand=OleCon.CreateCommand();
			usageCommand.CommandText  = "SELECT tlbAppointmentSoftware.AppointmentId ";
			usageCommand.CommandText += "FROM tlbAppointmentSoftware INNER JOIN ";
			usageCommand.CommandText += "tblAppointments ON tlbAppointmentSoftware.AppointmentId = tblAppointments.AppointmentID ";
			usageCommand.CommandText += "WHERE EndDate>=? AND tlbAppointmentSoftware.SoftwareId=?";
			usageCommand.Parameters.Add("EndDate", System.Data.OleDb.OleDbType.Date).Value = DateTime.Now;
			usageCommand.Parameters.Add("SoftwareId", System.Data.OleDb.OleDbType.Integer).Value = e.Row["SoftwareId",System.Data.DataRowVersion.Original];
			usageCommand.CommandType =CommandType.Text ;
			object obj =usageCommand.ExecuteScalar();
			OleCon.Close();
			if(obj!=null)
				throw new Exception("Can't delete this software.\r\nPlease delete current and future schedules " +
					"\r\nwhere this software is used and then try again");
		}

		private void tblSoftware_RowChanging(object sender, System.Data.DataRowChangeEventArgs e)
		{
			if(!validate)
				return;
			if(e.Action==System.Data.DataRowAction.Delete || e.Action==System.Data.DataRowAction.Commit||
				e.Action==System.Data.DataRowAction.Rollback || e.Action==System.Data.DataRowAction.Nothing)
				return;
			// A null, empty or whitespace-only name is rejected before any duplicate check.
			if(e.Row["SoftwareName"]==System.DBNull.Value || e.Row["SoftwareName"].ToString().Trim()==string.Empty)
				throw new Exception("Invalid or missing software name");
			string s=e.Row["SoftwareName"].ToString();
			string err="A software title named {"+s + "} already exists.\r\nPlease enter another name for the software title.";
			if(e.Action == System.Data.DataRowAction.Add)
			{
				// Single quotes are doubled for the filter syntax, so O'Neil becomes 'O''Neil'.
				System.Data.DataRow[] dr=settingDataset1.tblSoftware.Select(string.Format("SoftwareName='{0}'",s.Replace("'","''")));
				if(dr.Length>0)
					throw new Exception(err);
			}
			else if(e.Action == System.Data.DataRowAction.Change)
			{
				System.Data.DataRow[] dr=settingDataset1.tblSoftware.Select(string.Format("SoftwareName='{0}'",s.Replace("'","''")));
				// During an edit the default indexer reads the proposed name and Current reads the
				// stored one. Renaming Excel to Word when Word exists gives one match and fails.
				// Saving Excel unchanged matches only itself and passes.
				if(s != e.Row["SoftwareName",System.Data.DataRowVersion.Current].ToString())
				{
					if(dr.Length > 0)
					{
						throw new Exception(err);
					}
				}
				else
				{
					if(dr.Length > 1)
					{
						throw new Exception(err);
					}
				}
			}
		}

		private void ctlSoftwares_Load(object sender, System.EventArgs e)
		{
			// Validation is attached only once the control loads, so fills before then run
			// unchecked.
			this.settingDataset1.tblSoftware.RowChanging+=new System.Data.DataRowChangeEventHandler(this.tblSoftware_RowChanging);			
			this.settingDataset1.tblSoftware.RowDeleting+=new System.Data.DataRowChangeEventHandler(this.tblSoftware_RowDeleting);
		}

	}
}
