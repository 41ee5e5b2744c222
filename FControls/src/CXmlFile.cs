/*
 * Reads and writes the column layouts (name, caption, type code, width, alignment) that option
 * controls show for a BOM, main BOM, master, table view or unit. It has two stores. One is a local
 * FieldSettings.Xml file found through XMLInitialise, which holds each column as a Field element
 * with tab-separated "key =value" text. The other is a server reached through
 * GlobalPref.CallServeRequest, whose data may be cached in
 * Application.Current.Properties["OptionControlData"]. The XML save methods overwrite existing
 * Field elements in order, append any extra ones and blank the leftovers. The load methods parse
 * that text back and skip blank elements. The server save clears the cache so that the next server
 * load fetches fresh data.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Focus.Common.DataStructs;
using System.Collections;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Windows;

namespace FControls
{
	[Serializable]
	public class CXmlFile
	{
		public CXmlFile()
		{
		}

		/// <summary>
		/// Receives the message of a caught load or split failure; the message is kept here instead
		/// of being rethrown.
		/// </summary>
		string strMsg;
		private void XMLInitialise(ref string URL)
		{
			System.Reflection.Assembly thisExecutable;
			thisExecutable = System.Reflection.Assembly.GetExecutingAssembly();
			URL = thisExecutable.CodeBase.ToString();
			short i = (short)URL.LastIndexOf('/');
			URL = URL.Substring(0, i);
			URL = URL.Replace("file:///", "");
			URL +="/ERPXML";
			if(!Directory.Exists(URL))
			{
				Directory.CreateDirectory(URL);
			}
			URL = URL + "/FieldSettings.Xml";
			XmlDocument xmlRead = new XmlDocument();
			try
			{
				xmlRead.Load(URL);
			}
			catch(Exception dErr)
			{
				strMsg = dErr.Message;
				// The skeleton is root containing Bom and MainBom, each with one empty Field, plus
				// empty Master and TableView elements. It has no Unit element, so the save methods
				// create sections on demand.
				XmlTextWriter XmlDoc = new XmlTextWriter(URL,null);
				XmlDoc.WriteStartDocument();
				XmlDoc.WriteStartElement("root","");
				XmlDoc.WriteStartElement("Bom","");
				// Because this Field is empty, the first save into Bom or MainBom overwrites it
				// instead of appending a new one.
				XmlDoc.WriteStartElement("Field","");
			
				XmlDoc.WriteEndElement();
				XmlDoc.WriteEndElement();
				XmlDoc.WriteStartElement("MainBom","");
				XmlDoc.WriteStartElement("Field","");
			
				XmlDoc.WriteEndElement();
				XmlDoc.WriteEndElement();
				XmlDoc.WriteStartElement("Master","");
				XmlDoc.WriteEndElement();
				XmlDoc.WriteStartElement("TableView","");
				XmlDoc.WriteEndElement();
			
				XmlDoc.WriteEndDocument();
				XmlDoc.Close();
			}
		}

		/// <summary>
		/// Serialises one column as tab-separated pairs whose keys end in a space. For example,
		/// Name "sCode", Display "Code", TableType 1, Width 80 and Alignment 0 give "\t\tName
		/// =sCode\t\tDisplay =Code\t\tType =1\t\tWidth =80\t\tAlignment =0". The load methods split
		/// on tab and '=', so they can read a value back only if it contains neither character.
		/// </summary>
		private string NodeInnerText(OptionFlds str)
		{
			StringBuilder strBuild = new System.Text.StringBuilder();
			strBuild.Append("\t\tName ="+str.Name);
			strBuild.Append("\t\tDisplay ="+str.Display);
			strBuild.Append("\t\tType ="+(int)(str.TableType));
			strBuild.Append("\t\tWidth ="+str.Width);
			strBuild.Append("\t\tAlignment ="+str.Alignment);
			return strBuild.ToString();
		}

		/// <summary>
		/// Saves columns to the XML file for iType 0 (Bom), 3 (MainBom) or 1 (a Master sub-element
		/// named from the caption). Other types return without writing. The caption is split before
		/// the switch, so it must be non-null whatever the type.
		/// </summary>
		public void SaveFlds(OptionFlds[] flds,int iType, string strFormCaption, int iCoId)
		{
			string[] arCaption = strFormCaption.Split(FConvert.SPLIT_CHAR);
			string strPath = "";
			string strInner = "";
			switch(iType)
			{
				case 0:
					strPath = "/root/Bom";
					break;
				case 3:
					strPath = "/root/MainBom";
					break;

				// A master caption needs at least five parts. Each part is trimmed, its spaces are
				// removed and the parts are joined. For example, "Item ", " Master", "A", "B" and
				// "C" give the element name "ItemMasterABC", which must be a valid XML name for
				// CreateNode to succeed.
				case 1:
					strPath = "/root/Master";
					arCaption[0] = arCaption[0].Trim();
					arCaption[0] = arCaption[0].Replace(" ","");
					arCaption[1] = arCaption[1].Trim();
					arCaption[1] = arCaption[1].Replace(" ","");
					arCaption[2] = arCaption[2].Trim().Replace(" ","");
					arCaption[3] = arCaption[3].Trim().Replace(" ","");
					arCaption[4] = arCaption[4].Trim().Replace(" ","");
			
					strInner = arCaption[0]+arCaption[1] +
						arCaption[2] + arCaption[3] + arCaption[4];
					break;

				case 2:
					return;
				default:
					return;
			}
			
			string URL=string.Empty;
			XMLInitialise(ref URL);
			XmlDocument xmlRead = new XmlDocument();
			try
			{
				xmlRead.Load(URL);
			}
			catch(Exception dErr)
			{
				URL = dErr.Message;
			}
			// When the section element is missing, its name is taken from the last non-empty path
			// segment ("/root/Master" gives "Master") and the element is appended under /root,
			// which must exist.
			XmlNode NodeField = xmlRead.SelectSingleNode(strPath);
			if(NodeField == null)
			{
				string[] strArray = strPath.Split(new char[] {'/'});
				string strName = null;
				for (short i = (short)(strArray.Length - 1); i >= 0; i--)
				{
					if (!string.IsNullOrEmpty(strArray[i]))
					{
						strName =strArray[i];
						break;
					}
				}
				NodeField = xmlRead.SelectSingleNode("/root");
				XmlNode child = xmlRead.CreateNode(XmlNodeType.Element,strName,"");
				NodeField.AppendChild(child);

			}
			// Master columns live one level deeper, under an element per caption, which is created
			// the first time that caption is saved.
			if(iType==1)
			{
				if(xmlRead.SelectSingleNode(strPath+"/" + strInner) == null)
				{
					XmlNode child = xmlRead.SelectSingleNode(strPath);
					XmlNode xNode = xmlRead.CreateNode(XmlNodeType.Element,strInner,"");
					child.AppendChild(xNode);
					strPath = strPath+"/" + strInner;
				}
				else
				{
					strPath = strPath+"/" + strInner;
				}
			}
			// Existing nodes are reused in document order. Each column overwrites the next sibling
			// starting at the first Field, and columns beyond the existing ones are appended as
			// new Field elements. For example, with two Fields and three columns, two are
			// overwritten and one is appended.
			NodeField = xmlRead.SelectSingleNode(strPath);
			XmlNode NodeChild = xmlRead.SelectSingleNode(strPath + "/Field");
			for(int i=0;i<flds.Length;i++)
			{
				if(NodeChild != null)
				{
					NodeChild.InnerText = this.NodeInnerText(flds[i]);
					NodeChild = NodeChild.NextSibling;
				}
				else
				{
					XmlNode xNode = xmlRead.CreateNode(XmlNodeType.Element,"Field","");
					xNode.InnerText =  this.NodeInnerText(flds[i]);
					NodeField.AppendChild(xNode);
				}
			}
			// Siblings left over are blanked rather than removed; for example, three Fields and
			// one column leave two empty Fields, which the load methods skip.
			while(NodeChild != null)
			{
				NodeChild.InnerText = "";
				NodeChild = NodeChild.NextSibling;
			}
			// The read-only flag is cleared so that Save can overwrite the file; a save failure is
			// caught and not reported to the caller.
			FileInfo finfo=new FileInfo(URL);
			if(finfo.IsReadOnly)
				finfo.IsReadOnly=false;
			try
			{
				xmlRead.Save(URL);
			}
			catch(Exception dErr)
			{
				URL = dErr.Message;
			}
		}

		/// <summary>
		/// Reads the columns saved by the int-typed SaveFlds, using the same type codes and caption
		/// rule. A caption that cannot be split, an unmapped type or a file that cannot be loaded
		/// each return null.
		/// </summary>
		public OptionFlds[] LoadFlds(int iType,String strFormCaption, int iCoId)
		{
			string strPath = "";
			string[] arCaption = null;
			try
			{
				arCaption = strFormCaption.Split(FConvert.SPLIT_CHAR);
			}
			catch(Exception dErr)
			{
				strMsg = dErr.Message;
				return null;
			}
			switch(iType)
			{
				case 0:
					strPath = "Bom";
					break;
				case 3:
					strPath = "MainBom";
					break;

				case 1:
					arCaption[0] = arCaption[0].Trim().Replace(" ","");
					arCaption[1] = arCaption[1].Trim().Replace(" ","");
					arCaption[2] = arCaption[2].Trim().Replace(" ","");
					arCaption[3] = arCaption[3].Trim().Replace(" ","");
					arCaption[4] = arCaption[4].Trim().Replace(" ","");
			
					string strInner = arCaption[0]+arCaption[1] +
						arCaption[2] + arCaption[3] + arCaption[4];
					strPath = "Master";
					strPath = strPath + "/" + strInner;
					break;
				default:
					return null;
			}

			ArrayList foldsList = new ArrayList();
			string URL=string.Empty;
			XMLInitialise(ref URL);
			XmlDocument xmlRead = new XmlDocument();
			try
			{
				xmlRead.Load(URL);
			}
			catch(Exception dErr)
			{
				strMsg = dErr.Message;
				return null;
			}
			// Only the first Field and the siblings after it are read; a missing section yields an
			// empty array rather than null.
			XmlNode NodeChild = xmlRead.SelectSingleNode("/root/" + strPath + "/Field");
			while(NodeChild != null)
			{
				OptionFlds opt = new OptionFlds();
				string str = NodeChild.InnerText;
				// Empty text marks a slot that a shorter save blanked, so it adds no column.
				if( str == "")
				{
					NodeChild = NodeChild.NextSibling;
					continue;
				}
				// Doubled tabs produce empty pieces, which are skipped. Each key is matched by
				// Contains against its trailing-space form, so "Name " matches "Name". Non-numeric
				// Type, Width or Alignment text makes the Convert calls throw, and those
				// exceptions are not caught here.
				string[] sp = str.Split('\t');
				foreach(string arrString in sp)
				{
					if( arrString == "")
						continue;
					string[] sInner = arrString.Split('=');
					if(sInner[0].Contains("Name"))
						opt.Name = sInner[1];
					else if(sInner[0].Contains("Type"))
						opt.TableType = Convert.ToByte(sInner[1]);
					else if(sInner[0].Contains("Display"))
						opt.Display = sInner[1];
					else if(sInner[0].Contains("Width"))
						opt.Width = Convert.ToInt16(sInner[1]);
					else if(sInner[0].Contains("Alignment"))
						opt.Alignment = Convert.ToByte(sInner[1]);
				}
				foldsList.Add(opt);
				NodeChild = NodeChild.NextSibling;
			}
			return (OptionFlds[])foldsList.ToArray(typeof(OptionFlds));
		}

		/// <summary>
		/// Save the Options Fields 
		/// </summary>
		public void SaveFldsOld(OptionFlds[] flds, OptionValues optVals)
		{
			string strPath = String.Empty;
			string strInner = String.Empty;
			string str = String.Empty;
			switch (optVals.optType)
			{
				case OptionControlType.Bom:
					strPath = "/root/Bom";
					break;
				case OptionControlType.MainBom:
					strPath = "/root/MainBom";
					break;
				case OptionControlType.Table:
					strPath = "/root/TableView";
					// For example, TableView "vItems", PrimaryFieldName "iId" and DisplayFieldName
					// "sName" give the element "vItemsiIdsName".
					strInner = String.Format("{0}{1}{2}", optVals.TableView, optVals.PrimaryFieldName, optVals.DisplayFieldName);
					break;
				case OptionControlType.Master:
					strPath = "/root/Master";
					strInner = String.Format("MasterTypeId{0}{1}", optVals.MasterName, optVals.MasterViewName);
					break;
				case OptionControlType.Unit:
					strPath = "/root/Unit";
					break;
				case OptionControlType.Tooltip:
					return;
				default:
					return;
			}
			
			XMLInitialise(ref str);
			XmlDocument xmlRead = new XmlDocument();
			try
			{
				xmlRead.Load(str);
			}
			catch (Exception dErr)
			{
				str = dErr.Message;
				return;
			}
			XmlNode NodeRoot = xmlRead.SelectSingleNode(strPath);
			if (NodeRoot == null)
			{
				string[] strArray = strPath.Split(new char[] { '/' });
				string strName = null;
				for (short i = (short)(strArray.Length - 1); i >= 0; i--)
				{
					if (!string.IsNullOrEmpty(strArray[i]))
					{
						strName = strArray[i];
						break;
					}
				}
				NodeRoot = xmlRead.SelectSingleNode("/root");
				XmlNode child = xmlRead.CreateNode(XmlNodeType.Element, strName, String.Empty);
				NodeRoot.AppendChild(child);

			}
			if (optVals.optType == OptionControlType.Master || optVals.optType == OptionControlType.Table)
			{
				if (xmlRead.SelectSingleNode(strPath + "/" + strInner) == null)
				{
					XmlNode node = xmlRead.SelectSingleNode(strPath);
					XmlNode xNode = xmlRead.CreateNode(XmlNodeType.Element, strInner, string.Empty);
					node.AppendChild(xNode);
					strPath = strPath + "/" + strInner;
				}
				else
				{
					strPath = strPath + "/" + strInner;
				}
			}
			NodeRoot = xmlRead.SelectSingleNode(strPath);
			XmlNode NodeChild = xmlRead.SelectSingleNode(strPath + "/Field");
			foreach (OptionFlds opFlds in flds)
			{
				if (NodeChild != null)
				{
					NodeChild.InnerText = this.NodeInnerText(opFlds);
					NodeChild = NodeChild.NextSibling;
				}
				else
				{
					XmlNode xNode = xmlRead.CreateNode(XmlNodeType.Element, "Field", String.Empty);
					xNode.InnerText = this.NodeInnerText(opFlds);
					NodeRoot.AppendChild(xNode);
				}
			}
			while (NodeChild != null)
			{
				NodeChild.InnerText = string.Empty;
				NodeChild = NodeChild.NextSibling;
			}
			FileInfo finfo = new FileInfo(str);
			if (finfo.IsReadOnly)
				finfo.IsReadOnly = false;
			try
			{
				xmlRead.Save(str);
			}
			catch (Exception dErr)
			{
				str = dErr.Message;
			}
		}
                                      
		/// <summary>
		/// To save the Options Field values
		/// </summary>
		public void SaveFlds(OptionFlds[] flds, OptionValues optVals)
		{
            OptionControlFields OptCntrFlds = new OptionControlFields();
            List<OptionControlColumns> OptCntrColumnsList = new List<OptionControlColumns>();
            OptionControlColumns OptCntrColumns = null;

            int i = 0;
            string Result = string.Empty;

			switch (optVals.optType)
			{
				case OptionControlType.Bom:
				    OptCntrFlds.OptionType = OptionControlType.Bom;
                    OptCntrFlds.ViewForm = "Bom";
				    break;
				case OptionControlType.MainBom:
                    OptCntrFlds.OptionType = OptionControlType.MainBom;
                    OptCntrFlds.ViewForm = "MainBom";
					break;
				case OptionControlType.Table:
                    OptCntrFlds.OptionType = OptionControlType.Table;
                    OptCntrFlds.ViewForm = optVals.TableView;
					break;
				case OptionControlType.Master:
                    OptCntrFlds.OptionType = OptionControlType.Master;
                    OptCntrFlds.ViewForm = optVals.MasterName;
					break;
				case OptionControlType.Unit:
                    OptCntrFlds.OptionType = OptionControlType.Unit;
                    OptCntrFlds.ViewForm = "Unit";
					break;
				case OptionControlType.Tooltip:
					return;
				default:
					return;
			}
            try
            {
                for (i = 0; i < flds.Length; i++)
                {
                    OptCntrColumns = new OptionControlColumns();
                    OptCntrColumns.Name = flds[i].Name;
                    OptCntrColumns.TableType = flds[i].TableType;
                    OptCntrColumns.Display = flds[i].Display;
                    OptCntrColumns.Alignment = flds[i].Alignment;
                    OptCntrColumns.Width = flds[i].Width;
                    OptCntrColumnsList.Add(OptCntrColumns);
                }
                OptCntrFlds.OptionCntrColumns = OptCntrColumnsList.ToArray();

                 // Any exception in building or sending the request, or in reading its result, is
                 // caught and discarded.
                 Result = (string)GlobalPref.CallServeRequest(CommonMethods.SaveOptionControlFields, OptCntrFlds);

                 // An empty result is treated as success. The cached option data is then dropped
                 // so that the next LoadFlds asks the server again, while a non-empty result
                 // leaves the cache untouched.
                 if (Result.Length == 0)
                     Application.Current.Properties["OptionControlData"] = null; 
                 
            }
            catch (Exception)
            {                 
            }
           
		}
    
        /// <summary>
        /// Load Options fields - From XML file
        /// </summary>
        public OptionFlds[] LoadFldsOld(OptionValues optVals)
        {
            string strPath = string.Empty;
            switch (optVals.optType)
            {
                case OptionControlType.Bom:
                    strPath = "Bom";
                    break;
                case OptionControlType.MainBom:
                    strPath = "MainBom";
                    break;
                case OptionControlType.Table:
                    strPath = string.Format("TableView/{0}{1}{2}",
                    optVals.TableView, optVals.PrimaryFieldName, optVals.DisplayFieldName);
                    break;
                case OptionControlType.Master:
                    strPath = string.Format("Master/MasterTypeId{0}{1}",
                    optVals.MasterName, optVals.MasterViewName);
                    break;
                case OptionControlType.Unit:
                    strPath = "Unit";
                    break;
                default:
                    return null;
            }

            ArrayList foldsList = new ArrayList();
            string URL = string.Empty;
            XMLInitialise(ref URL);
            XmlDocument xmlRead = new XmlDocument();
            try
            {
                xmlRead.Load(URL);
            }
            catch (Exception dErr)
            {
                strMsg = dErr.Message;
                return null;
            }
            XmlNode NodeChild = null;
            try
            { 
                // Names built from the option values can form an XPath expression that fails to
                // evaluate. That exception is swallowed, so the result is an empty array.
                NodeChild = xmlRead.SelectSingleNode("/root/" + strPath + "/Field");
            }
            catch { }
            while (NodeChild != null)
            {
                OptionFlds opt = new OptionFlds();
                string str = NodeChild.InnerText;
                if (str == string.Empty)
                {
                    NodeChild = NodeChild.NextSibling;
                    continue;
                }
                string[] sp = str.Split('\t');
                foreach (string arrString in sp)
                {
                    if (arrString == string.Empty)
                        continue;
                    string[] sInner = arrString.Split('=');
                    if (sInner[0].Contains("Name"))
                        opt.Name = sInner[1];
                    else if (sInner[0].Contains("Type"))
                        opt.TableType = Convert.ToByte(sInner[1]);
                    else if (sInner[0].Contains("Display"))
                        opt.Display = sInner[1];
                    else if (sInner[0].Contains("Width"))
                        opt.Width = Convert.ToInt16(sInner[1]);
                    else if (sInner[0].Contains("Alignment"))
                        opt.Alignment = Convert.ToByte(sInner[1]);
                }
                foldsList.Add(opt);
                NodeChild = NodeChild.NextSibling;
            }
            return (OptionFlds[])foldsList.ToArray(typeof(OptionFlds));
            
        }

        /// <summary>
        /// Load Options fields - From the cached or server option control data
        /// </summary>
        public OptionFlds[] LoadFlds(OptionValues optVals)
        {
            List<OptionFlds> OptFlds = new List<OptionFlds>();
            OptionFlds optionFlds     = null;

            string strPath = string.Empty;
            switch (optVals.optType)
            {
                case OptionControlType.Bom:
                    strPath = "Bom";
                    break;
                case OptionControlType.MainBom:
                    strPath = "MainBom";
                    break;
                case OptionControlType.Table:
                    strPath = optVals.TableView;
                    break;
                case OptionControlType.Master:
                    strPath = optVals.MasterName;
                    break;
                case OptionControlType.Unit:
                    strPath = "Unit";
                    break;
                default:
                    return null;
            }
            OptionControlFields OptCntrFlds = new OptionControlFields();
            OptionControlFields[] resultData = null;

            // The cache is used only when an Application exists and the cache entry is set;
            // otherwise the whole list is requested from the server.
            if ((Application.Current == null) || (Application.Current.Properties["OptionControlData"] == null))
            {
                resultData = (OptionControlFields[])GlobalPref.CallServeRequest(CommonMethods.GetOptionControlData);
            }
            else
            {
                resultData = (OptionControlFields[])Application.Current.Properties["OptionControlData"]; 
            }

            if (resultData.Length > 0)
            {
                // The scan does not stop at a match, so the last matching entry with columns wins.
                for (int i = 0; i < resultData.Length; i++)
                {
                    if (resultData[i].OptionType == optVals.optType)
                        if (resultData[i].ViewForm == strPath)
                            if (resultData[i].OptionCntrColumns != null)
                                OptCntrFlds.OptionCntrColumns = resultData[i].OptionCntrColumns;
                }
            }
            else
            {
                // An empty full list falls back to a server request for this one type and view
                // name.
                OptCntrFlds = (OptionControlFields)GlobalPref.CallServeRequest(CommonMethods.GetOptionControlFields, optVals.optType, strPath);
            }
            if (OptCntrFlds.OptionCntrColumns != null)
            {
                for (int i = 0; i < OptCntrFlds.OptionCntrColumns.Length; i++)
                {
                    optionFlds = new OptionFlds();
                    optionFlds.Name = OptCntrFlds.OptionCntrColumns[i].Name;
                    optionFlds.Display = OptCntrFlds.OptionCntrColumns[i].Display;
                    optionFlds.TableType = OptCntrFlds.OptionCntrColumns[i].TableType;
                    optionFlds.Width = OptCntrFlds.OptionCntrColumns[i].Width;
                    optionFlds.Alignment = OptCntrFlds.OptionCntrColumns[i].Alignment;
                    OptFlds.Add(optionFlds);
                }

               
            }
            else
            {
                // The fallback column takes its name and caption from DisplayFieldName. For Master
                // or Unit with an empty name, "sName" is first assigned to
                // optVals.DisplayFieldName; the column has type 0, width 100 and alignment 0.
                optionFlds = new OptionFlds();
                if (optVals.DisplayFieldName == null || optVals.DisplayFieldName == string.Empty)
                {
                    if (optVals.optType == OptionControlType.Master || optVals.optType == OptionControlType.Unit)
                    {
                        optVals.DisplayFieldName = "sName";
                    }
                }
                optionFlds.Name = optionFlds.Display = optVals.DisplayFieldName;
                optionFlds.TableType = 0;
                optionFlds.Width = 100;
                optionFlds.Alignment = 0;
                OptFlds.Add(optionFlds);
            }
            return OptFlds.ToArray();
        }			
	}
	/// <summary>
	/// A serializable triple of a field name, its Type and its value; the parameterless constructor
	/// leaves all three null.
	/// </summary>
	[Serializable]
	public class ClassFieldInfo
	{
		public string fldName;
		public Type fldType;
		public object fldValue;
		public ClassFieldInfo(){}
		public ClassFieldInfo(string name,Type type,object value)
		{
			this.fldName = name;
			this.fldType = type;
			this.fldValue = value;
		}
	}
}
