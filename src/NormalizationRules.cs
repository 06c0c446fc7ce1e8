/*
 * Holds normalization rule sets in a DataSet with a Formats table and a Rules table. Each format
 * can inherit up to three others, and each rule is a find/replace pair tied to a format through
 * FormatID. CreateDataset builds the empty schema, SafeFormats and LoadFormats write and read it
 * as XML with the schema embedded, and GetNormalizeList flattens the chosen formats into one
 * ordered NormalizeList. DS must be created or loaded before any other call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace VALSANO.FuzzyDupesNet
{
	/// <summary>
	/// Summary description for NormalizationRules.
	/// </summary>
	public class NormalizationRules
	{
		public DataSet DS;
		// Formats whose rules AddNormalizeRules is collecting, innermost last.
		private List<string> OpenFormats = new List<string>();

		public void CreateDataset(){
			DS = new DataSet("NormalizationRules");

			DataTable dtFmt = new DataTable("Formats");
			
			//Columns
			dtFmt.Columns.Add("ID", Type.GetType("System.String"));
			dtFmt.Columns.Add("FormatName", Type.GetType("System.String"));
			dtFmt.Columns.Add("Description", Type.GetType("System.String"));
			dtFmt.Columns.Add("Inherits1", Type.GetType("System.String"));
			dtFmt.Columns.Add("Inherits2", Type.GetType("System.String"));
			dtFmt.Columns.Add("Inherits3", Type.GetType("System.String"));

			dtFmt.Columns.Add("RequiresStandardConversion", Type.GetType("System.Boolean"));
			dtFmt.Columns.Add("CanEdit", Type.GetType("System.Boolean"));
			dtFmt.Columns.Add("CanDelete", Type.GetType("System.Boolean"));

			//Defaults
			dtFmt.Columns["RequiresStandardConversion"].DefaultValue = true;
			dtFmt.Columns["CanEdit"].DefaultValue = true;
			dtFmt.Columns["CanDelete"].DefaultValue = true;

			dtFmt.Columns["ID"].Unique = true;
			dtFmt.PrimaryKey = new DataColumn[] {dtFmt.Columns["ID"]};
			dtFmt.DefaultView.Sort = "ID";
			DS.Tables.Add(dtFmt);

			//now add the rules
			DataTable dtRules = new DataTable("Rules");
			dtRules.Columns.Add("ID", Type.GetType("System.String"));
			dtRules.Columns.Add("FormatID", Type.GetType("System.String"));
			dtRules.Columns.Add("Find", Type.GetType("System.String"));
			dtRules.Columns.Add("Replace", Type.GetType("System.String"));

			// Replace may stay null; GetSafeString turns it into an empty string when the list is
			// built.
			dtRules.Columns["Find"].AllowDBNull = false;

			dtRules.Columns["ID"].Unique = true;
			dtRules.PrimaryKey = new DataColumn[] {dtRules.Columns["ID"]};
			dtRules.DefaultView.Sort = "ID";
			// Both tables must be in DS before the relation below can link them. Because it is
			// created with constraints, each rule's FormatID must name an existing format or be
			// null.
			DS.Tables.Add(dtRules);

			//Relation
			DS.Relations.Add("Relation1", 
				DS.Tables["Formats"].Columns["ID"], 
				DS.Tables["Rules"].Columns["FormatID"],
				true);
			
		}

		public void SafeFormats(string Filename){
			DS.WriteXml(Filename, XmlWriteMode.WriteSchema);
		}

		public void LoadFormats(string Filename){
			// DS is replaced before reading, so if reading fails the exception reaches the caller
			// and DS is left as an empty DataSet.
			this.DS = new DataSet();
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTD processing is prohibited and no resolver is set, so a file with a DOCTYPE
			// throws and no external resources are fetched.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(Filename, settings)) {
				this.DS.ReadXml(reader, XmlReadMode.ReadSchema);
			}
		}

		public NormalizeList GetNormalizeList(string FormatID1){
			return(GetNormalizeList(FormatID1,"",""));
		}

		public NormalizeList GetNormalizeList(string FormatID1, string FormatID2){
			return(GetNormalizeList(FormatID1, FormatID2, ""));
		}

		/// <summary>
		/// An empty ID is skipped. Rules come from FormatID1, then FormatID2, then FormatID3, and
		/// each is preceded by its inherited formats.
		/// </summary>
		public NormalizeList GetNormalizeList(string FormatID1, string FormatID2, string FormatID3){
			//Load recursively...
			if (DS == null) return(null);
			NormalizeList NL = new NormalizeList(10);
			OpenFormats.Clear();
			if (FormatID1 != "") AddNormalizeRules(ref NL, FormatID1);
			if (FormatID2 != "") AddNormalizeRules(ref NL, FormatID2);
			if (FormatID3 != "") AddNormalizeRules(ref NL, FormatID3);
			return(NL);
		}

		private string GetSafeString(object obj){
			if (obj == DBNull.Value) return(string.Empty);
			if (obj == null) return(string.Empty);
			return(Convert.ToString(obj));
		}

		/// <summary>
		/// Works depth-first, adding inherited formats before the format's own rules. If B inherits
		/// A, A holds a1, and B holds b1 and b2, the list becomes a1, b1, b2. A format reached
		/// twice contributes its rules twice, but a format that inherits itself, directly or through
		/// others, is not entered again while its own rules are still being collected.
		/// </summary>
		private void AddNormalizeRules(ref NormalizeList NL, string FormatID){
			string strFind, strReplace;
			if (OpenFormats.Contains(FormatID)) return;
			OpenFormats.Add(FormatID);
            DataRow recFormat = this.DS.Tables["Formats"].Rows.Find(FormatID);
			//Inherited formats first...
			if (recFormat != null){
				for (int i = 1; i <= 3; i++){
					string strInheritsFormat = GetSafeString(recFormat["Inherits" + i]);
					if (strInheritsFormat != "") AddNormalizeRules(ref NL, strInheritsFormat);
				}
			}
			DataView dvRules = new DataView(this.DS.Tables["Rules"]);
			dvRules.Sort = "FormatID";
			foreach (DataRowView drRules in dvRules.FindRows(FormatID)){
				strFind = GetSafeString(drRules["Find"]);
				strReplace = GetSafeString(drRules["Replace"]);
				NL.Add(strFind, strReplace);
			}
			OpenFormats.Remove(FormatID);
		}
		/// <summary>
		/// Returns false when the format is missing or when its RequiresStandardConversion value is
		/// DBNull, which makes the cast throw and the catch swallow the exception.
		/// </summary>
		public bool GetRequiresStandard(string FormatID){
			bool blnReturn = false;
			this.DS.Tables["Formats"].DefaultView.Sort = "ID";
			DataRow recFormat = this.DS.Tables["Formats"].Rows.Find(FormatID);
			if (recFormat != null){
				try{
					blnReturn = (bool) recFormat["RequiresStandardConversion"];
				}catch{
					
				}
			}
			return(blnReturn);
		}
	}
}
