/*
 * Defines a plain data record pairing a category and id with a variable name and value, set
 * through the constructor or through the properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace FControls {
  public class Variables {

    private short m_iCategoryId;
    private short m_iId;
    private string m_strVarName;
    private string m_strVar;

    /// <summary>
    /// Leaves both strings null and both numbers zero.
    /// </summary>
    public Variables() {
      
    }
    /// <summary>
    /// Stores the four arguments unchanged.
    /// </summary>
    public Variables(short iCat, short iId, string strVarName, string strVar) {
      m_iCategoryId = iCat;
      m_iId = iId;
      m_strVarName = strVarName;
      m_strVar = strVar;
    }

    public short CategoryId {
      get { return m_iCategoryId; }
      set { m_iCategoryId = value; }
    }

    public short Id {
      get { return m_iId; }
      set { m_iId = value; }
    }
    public string VarName {
      get { return m_strVarName; }
      set { m_strVarName = value; }
    }

    public string Var {
      get { return m_strVar; }
      set { m_strVar = value; }
    }
  }
}
