using System.Data;

namespace LabShed
{
	/// <summary>
	/// Typed dataset of the settings screens; ctlSoftwares binds its tblSoftware table.
	/// </summary>
	public class SettingDataset : DataSet
	{
		public SettingDataset()
		{
			DataTable table = Tables.Add("tblSoftware");
			table.Columns.Add("SoftwareId", typeof(int));
			table.Columns.Add("SoftwareName", typeof(string));
		}

		public DataTable tblSoftware
		{
			get { return Tables["tblSoftware"]; }
		}
	}
}
