/*
 * Defines data-contract types for bills of materials that hold values only and contain no
 * behaviour. The read-side shapes are BomDetails, with its header rows, its input and output grid
 * descriptors and its variants. The write-side shapes are SaveNewBomHeader, SaveBomBody and
 * SaveVariantDetails; ExportBOMDetails groups them per bill and ExportBOM collects those groups.
 * BOMXL holds BOMBodyXL rows and BOMXLStatus reports flags and text, while PrintBOMData bundles
 * the print shapes. With [DataContract], only members marked [DataMember] pass through
 * DataContractSerializer, each under its own member name, so renaming one changes the serialized
 * form. No type here validates, defaults or links its members, so every invariant rests on whoever
 * fills them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Focus.CoreMasters.DataStructs
{
    /// <summary>
    /// None of the four members is initialized here, so each stays null until set, and a reader
    /// must check before indexing the arrays.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BomDetails
    {
        [DataMember]
        public BomHeaders[] BomHeader { get; set; }

        [DataMember]
        public GridDataAndColumnHeaders InputGridHeaderDetails { get; set; }

        [DataMember]
        public GridDataAndColumnHeaders OutputGridHeaderDetails { get; set; }

        [DataMember]
        public VariantDetails[] VariantDetails { get; set; }
    }

    [DataContract]
    [Serializable]
    public class ExtraFieldsHeadersPrepared
    {
        [DataMember]
        public string ExtraFieldName { get; set; }

        /// <summary>
        /// The value is typed object, so DataContractSerializer writes its runtime type into the
        /// payload, and a non-primitive value must be a type the serializer knows; the default
        /// value below is a plain string instead.
        /// </summary>
        [DataMember]
        public object ExtraFieldValue { get; set; }

        [DataMember]
        public string ExtraFieldDefaultValue { get; set; }

        [DataMember]
        public string StringValues { get; set; }

        [DataMember]
        public int ExtraFieldIndex { get; set; }

        [DataMember]
        public int FieldType { get; set; }
    }

    /// <summary>
    /// FromDate and ToDate are int here, while SaveNewBomHeader carries long DateFrom/DateTo plus
    /// long tick fields, so copying from that type into this one needs an explicit, possibly
    /// narrowing cast.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BomHeaders
    {
        [DataMember]
        public int BomId { get; set; }

        [DataMember]
        public string BomName { get; set; }

        [DataMember]
        public string BomCode { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int idefault { get; set; }

        [DataMember]
        public int Type { get; set; }

        [DataMember]
        public int FromDate { get; set; }

        [DataMember]
        public int ToDate { get; set; }

        [DataMember]
        public int ChangeNo { get; set; }

        [DataMember]
        public string ChangeDescription { get; set; }

        /// <summary>
        /// Extra values travel as bare strings with no names attached, so their positions are the
        /// only link to the fields they belong to.
        /// </summary>
        [DataMember]
        public string[] arrExtra { get; set; }
        
        [DataMember]
        public int iBomVertion { get; set; }

        [DataMember]
        public decimal Size { get; set; }
        
        [DataMember]
        public bool bUsedBOM { get; set; }

        /// <summary>
        /// The audit dates below are long, unlike the int FromDate and ToDate above.
        /// </summary>
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        [DataMember]
        public int Status { get; set; }
    }

    /// <summary>
    /// Column descriptors and cell values travel separately. Nothing here enforces that any inner
    /// array of Data has one entry per GridHeaderDetails element. Each cell is typed object and is
    /// serialized with its runtime type.
    /// </summary>
    [DataContract]
    [Serializable]
    public class GridDataAndColumnHeaders
    {
        [DataMember]
        public GridHeaderDetails[] GridHeaderDetails { get; set; }
        [DataMember]
        public object[][] Data { get; set; }
    }

    [DataContract]
    [Serializable]
    public class GridHeaderDetails
    {
        [DataMember]
        public string GridColumnName { get; set; }
        [DataMember]
        public string GridColumnHeader { get; set; }
        [DataMember]
        public bool IsVisible { get; set; }

        [DataMember]
        public double Width { get; set; }
    }

    [DataContract]
    [Serializable]
    public class VariantDetails
    {
        [DataMember]
        public int VariantId { get; set; }
        [DataMember]
        public string VariantName { get; set; }
    }

    /// <summary>
    /// Member names differ from BomHeaders (Name/Code vs BomName/BomCode, iDefault vs idefault,
    /// Version vs iBomVertion), and dates here are long, so mapping between the two types is done
    /// member by member.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SaveNewBomHeader
    {
        [DataMember]
        public int BomId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Code { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int iDefault { get; set; }
        [DataMember]
        public int iType { get; set; }
        [DataMember]
        public long DateFrom { get; set; }
        [DataMember]
        public long DateTo { get; set; }
        [DataMember]
        public decimal Size { get; set; }
        [DataMember]
        public long iTicsFrom { get; set; }
        [DataMember]
        public long iTicsTo { get; set; }
        [DataMember]
        public long iTicsChangeDate { get; set; }
        [DataMember]
        public bool bVersion { get; set; }
        [DataMember]
        public int Version { get; set; }
        [DataMember]
        public string sChangeDescription { get; set; }
        [DataMember]
        public int ChangeNo { get; set; }
        [DataMember]
        public bool bUsedBOM { get; set; }
        /// <summary>
        /// A single string rather than an array, so any set of ids must be packed into it and
        /// unpacked by the code on either side.
        /// </summary>
        [DataMember]
        public string sDeleteItemIds { get; set; }
        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        [DataMember]
        public int Status { get; set; }
    }

    /// <summary>
    /// Flags such as IsFixedQty, IsMainOutPut, DonotIncludeInCosting, IsRoundOff and bInput are int
    /// rather than bool, so the values they may take are set by producer and consumer, not by this
    /// type.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SaveBomBody
    {
        [DataMember]
        public int BOMBodyId { get; set; }
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public int IsFixedQty { get; set; }
        [DataMember]
        public int IsMainOutPut { get; set; }
        [DataMember]
        public int DonotIncludeInCosting { get; set; }
        [DataMember]
        public int IsRoundOff { get; set; }
        [DataMember]
        public decimal TrailScrapPerc { get; set; }
        [DataMember]
        public int ScrapType { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public int Unit { get; set; }
        [DataMember]
        public decimal dScrap { get; set; }
        [DataMember]
        public int ProcureType { get; set; }
        /// <summary>
        /// dtFrom and dtTo are int while iTicsFrom and iTicsTo below are long; the two pairs are
        /// separate members and nothing keeps them in step.
        /// </summary>
        [DataMember]
        public int dtFrom { get; set; }
        [DataMember]
        public int dtTo { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Formula { get; set; }
        [DataMember]
        public int bInput { get; set; }
        [DataMember]
        public decimal TrailScrap { get; set; }
        [DataMember]
        public decimal Tolerance { get; set; }
        [DataMember]
        public int TabIndex { get; set; }
        [DataMember]
        public int BomId { get; set; }
        [DataMember]
        public int VariantId { get; set; }
        [DataMember]
        public int BomItemId { get; set; }
        [DataMember]
        public int AlternateOf { get; set; }
        [DataMember]
        public long iTicsFrom { get; set; }
        [DataMember]
        public long iTicsTo { get; set; }
        /// <summary>
        /// Extra body fields are sent as name/value/type triples, with each value as a string
        /// whatever BodyFieldType holds; the array may be null or empty.
        /// </summary>
        [DataMember]
        public BomBodyExraNameValue[] arrBomBodyExraNameValue { get; set; }
    }

    [DataContract]
    [Serializable]
    public class BomBodyExraNameValue
    {
        [DataMember]
        public string BodyFieldName { get; set; }
        [DataMember]
        public string BodyFieldValue { get; set; }
        [DataMember]
        public int BodyFieldType { get; set; }
    }

    /// <summary>
    /// Status is short here, while the other types in this namespace use int.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SaveVariantDetails
    {
        [DataMember]
        public string VariantName { get; set; }
        [DataMember]
        public int Default { get; set; }
        [DataMember]
        public int VariantId { get; set; }
        [DataMember]
        public short Status { get; set; }
    }

    /// <summary>
    /// Unit, iBaseUnit and dConversion sit side by side, but no conversion happens in this type, so
    /// Quantity and dStock are in whatever unit the producer used.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BOMExplodedDataFirstLevel
    {
        [DataMember]
        public int ProductId { get; set; }
        [DataMember]
        public int Unit { get; set; }        
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public decimal Rate { get; set; }
        [DataMember]
        public bool bFixedQty { get; set; }
        [DataMember]
        public decimal Tolerence { get; set; }
        [DataMember]
        public int iAlternateOf { get; set; }
        [DataMember]
        public int iInvTagValue { get; set; }
        [DataMember]
        public decimal dStock { get; set; }
        [DataMember]
        public int iStocksAccount { get; set; }
        [DataMember]
        public int iBaseUnit { get; set; }
        [DataMember]
        public decimal dConversion { get; set; }
        [DataMember]
        public int iValuationMethod { get; set; }
    }

    /// <summary>
    /// The properties in this class carry [DataMember], so DataContractSerializer writes both
    /// along with the [DataContract] class.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ExportBOM
    {
        /// <summary>
        /// DataContractSerializer writes a null list differently from an empty one, so a reader has
        /// to handle both cases.
        /// </summary>
        [DataMember]
        public List<ExportBOMDetails> BOMDetails { get; set; }
        [DataMember]
        public string MastersFromBOM { get; set; }
    }

    /// <summary>
    /// The body lines carry their own BomId and VariantId, and nothing here checks those against
    /// BomHeader.BomId or against the VariantDetails list.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ExportBOMDetails
    {
        [DataMember]
        public SaveNewBomHeader BomHeader { get; set; }
        [DataMember]
        public List<SaveVariantDetails> VariantDetails { get; set; }
        [DataMember]
        public List<SaveBomBody> BOMBody { get; set; }
    }

    /// <summary>
    /// Uses public fields instead of properties, and DataContractSerializer treats marked fields
    /// the same way. Flags here are bool and amounts are double, unlike the int flags and decimal
    /// amounts in SaveBomBody. Converting between the two types therefore needs explicit casts and
    /// can change decimal values.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BOMBodyXL
    {
        #region Data Members

        [DataMember]
        public string[] arrBodyExtraFlds;

        [DataMember]
        public string[] arrProdExtraFldValues;

        [DataMember]
        public bool bFixedQuantity;

        [DataMember]
        public bool bInput;

        [DataMember]
        public bool bRoundOffToNextNo;
        [DataMember]
        public double dQty;

        [DataMember]
        public double dQty2;
        [DataMember]
        public double dScrapPerc;

        [DataMember]
        public long dtFrom;

        [DataMember]
        public double dTolerancePerc;

        [DataMember]
        public double dTrailScrapPerc;

        [DataMember]
        public long dtTo;
        
        [DataMember]
        public int iAlternateOf;

        [DataMember]
        public int iBomId;
        
        /// <summary>
        /// Priority is short here but int in SaveBomBody, so copying from there narrows.
        /// </summary>
        [DataMember]
        public short iPriority;

        [DataMember]
        public int iProcureType;

        [DataMember]
        public int iProduct;
        /// <summary>
        /// A byte holds only 0 to 255, while ScrapType in SaveBomBody is int and needs a narrowing
        /// cast to fit here.
        /// </summary>
        [DataMember]
        public byte iScrapType;        
        [DataMember]
        public int iUnit;
        [DataMember]
        public int iVariantId;
        [DataMember]
        public string strDesc;
        [DataMember]
        public string strFormula;
        [DataMember]
        public string strProd;
        [DataMember]
        public string strUnit;
        [DataMember]
        public bool bMainOutput;

        /// <summary>
        /// The int pair idtFrom/idtTo is separate from the long dtFrom/dtTo above, and nothing
        /// keeps the two pairs consistent.
        /// </summary>
        [DataMember]
        public int idtFrom;

        [DataMember]
        public int idtTo;

        /// <summary>
        /// Carried alongside the int iAlternateOf as a separate string; neither is derived from the
        /// other.
        /// </summary>
        [DataMember]
        public string strAlternateOf;
        #region Features
        [DataMember]
        public double dRate;
        #endregion
        #endregion
    }

    /// <summary>
    /// Mixes public fields with auto-properties, and both are serialized because both carry
    /// [DataMember]. Dates here are DateTime rather than ticks. Variants appear twice, as ids in
    /// iVariantIds and as strings in Variants, and nothing requires the two arrays to match in
    /// length or order.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BOMXL
    {
        #region Data Members

        [DataMember]
        public BOMBodyXL[] arrBodyFlds;

        [DataMember]
        public bool bDefault;

        [DataMember]
        public DateTime dtChange;

        [DataMember]
        public DateTime dtFrom;

        [DataMember]
        public DateTime dtTo;

        [DataMember]
        public string[] HeaderExtraFlds;

        [DataMember]
        public int iBomId;

        [DataMember]
        public int iChangeNumber;

        [DataMember]
        public int iModifiedByUser;

        [DataMember]
        public int iProdOrderId;

        /// <summary>
        /// iSize is int, whereas Size in BomHeaders and SaveNewBomHeader is decimal, so any
        /// fractional part is lost when copying into it.
        /// </summary>
        [DataMember]
        public int iSize;

        [DataMember]
        public int iType;

        [DataMember]
        public int[] iVariantIds;

        [DataMember]
        public string strChangeDesc;

        [DataMember]
        public string strCode;

        [DataMember]
        public string strDesc;

        [DataMember]
        public string strName;

        [DataMember]
        public string[] Variants;

        [DataMember]
        public int CreatedBy { get; set; }
        [DataMember]
        public int ModifiedBy { get; set; }
        [DataMember]
        public long CreatedDate { get; set; }
        [DataMember]
        public long ModifiedDate { get; set; }
        [DataMember]
        public int LocationId { get; set; }
        [DataMember]
        public long SyncReceivedDate { get; set; }
        [DataMember]
        public int EditingLocation { get; set; }
        [DataMember]
        public bool EditedFrom { get; set; }
        #endregion
    }

    /// <summary>
    /// Carries the flags bNewBOM and bSucceed, a code and error text; nothing here ties
    /// strErrorMessage to the value of bSucceed.
    /// </summary>
    [DataContract]
    [Serializable]
    public class BOMXLStatus
    {
        #region Data Members

        [DataMember]
        public bool bNewBOM
        {
            get;
            set;
        }
        /// <summary>
        /// The serialized name is exactly BOMCOde, so renaming this property changes the contract
        /// that readers expect.
        /// </summary>
        [DataMember]
        public string  BOMCOde
        {
            get;
            set;
        }
        [DataMember]
        public bool bSucceed
        {
            get;
            set;
        }

        [DataMember]
        public string strErrorMessage
        {
            get;
            set;

        }
        #endregion
    }

    [DataContract]
    [Serializable]
    public class PrintBOMHeader
    {
        [DataMember]
        public int iBomId { get; set; }
        [DataMember]
        public string BOMName { get; set; }
        [DataMember]
        public string BOMCode { get; set; }
        [DataMember]
        public string BOMDescription { get; set; }
        [DataMember]
        public int iFrom { get; set; }
        [DataMember]
        public int iTo { get; set; }
    }

    /// <summary>
    /// Unlike the types above, this class carries neither [DataContract] nor [Serializable], though
    /// its properties are marked [DataMember]; the same holds for PrintBOMInput and PrintBOMData.
    /// </summary>
    public class PrintBOMOutput
    {
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public string UnitName { get; set; }
        [DataMember]
        public string UnitCode { get; set; }
        [DataMember]
        public bool bMainOutPut { get; set; }
    }

    public class PrintBOMInput
    {
        [DataMember]
        public int iProductId { get; set; }
        [DataMember]
        public string ProductName { get; set; }
        [DataMember]
        public string ProductCode { get; set; }
        [DataMember]
        public decimal Quantity { get; set; }
        [DataMember]
        public string UnitName { get; set; }
        [DataMember]
        public string UnitCode { get; set; }
        /// <summary>
        /// ScrapType is a string here, while the other BOM types hold it as a number.
        /// </summary>
        [DataMember]
        public string ScrapType { get; set; }
        [DataMember]
        public decimal dScrapPercentage { get; set; }
        [DataMember]
        public bool bROff { get; set; }
        [DataMember]
        public bool bFixQty { get; set; }
    }

    /// <summary>
    /// Joins one header with separate output and input lists; nothing here links the lists to
    /// objPrintBOMHeader.iBomId.
    /// </summary>
    public class PrintBOMData
    {
        [DataMember]
        public PrintBOMHeader objPrintBOMHeader { get; set; }
        [DataMember]
        public List<PrintBOMOutput> lstPrintBOMOutput { get; set; }
        [DataMember]
        public List<PrintBOMInput> lstPrintBOMInput { get; set; }
    }
}
