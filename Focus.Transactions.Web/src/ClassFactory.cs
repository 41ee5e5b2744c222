using System;
using Focus.Transactions.BL;
using Focus.TranSettings.BL;
using Focus.QC.BL;
using DravaTra.BL;


namespace Focus.Transactions.Web
{
    /// <summary>
    /// This is the ClassFactory for the Web Served. It is the only place where the
    /// implementations of all BL classes are loaded.
    /// 
    /// This class is used to Create objects of the classes whose implementation is
    /// loaded only during runtime.
    /// 
    /// The ClassFactory is exposed as a singleton to Web Methods and creates all objects with the
    /// accessbility of public - this allows other web methods, to get references to objects of any
    /// class but always via a call to the accessor methods which are defined in this class.
    /// </summary>
    public class ClassFactory
    {
        /// <summary>
        /// Volatile makes the write of the new instance visible to threads that check the field
        /// outside the lock, so the double-checked locking below never hands out a reference before
        /// it is published.
        /// </summary>
        private static volatile ClassFactory m_instance;
        private static object m_syncRoot = new object();

        /// <summary>
        /// the class member that exposes the singleton object of the class
        /// </summary>
        public static ClassFactory Instance
        {
            get
            {
                // The outer check skips the lock on every call after the first, when the instance
                // already exists.
                if (m_instance == null)
                {
                    lock (m_syncRoot)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance while this one waited; without it two factories could be
                        // built.
                        if (m_instance == null)
                        {
                            m_instance = new ClassFactory();
                        }
                    }
                }
                return m_instance;
            }
        }


        /// <summary>
        /// Every Create method returns a new object on each call; no instance is cached or shared
        /// between callers, so state held by one caller never leaks to another.
        /// </summary>
        public Transactions.BL.Transactions CreateTransactionObject()
        {
            return new Transactions.BL.Transactions();
        }
        
        public Transactions.BL.VoucherPopups CreateVoucherPopupsObject()
        {
            return new Transactions.BL.VoucherPopups();
        }

        public TranSettings.BL.Preference CreatePreferenceObject()
        {
            return new TranSettings.BL.Preference();
        }

        public TranSettings.BL.VoucherWiz CreateVoucherWizObject()
        {
            return new TranSettings.BL.VoucherWiz();
        }
        public TranSettings.BL.Calendar CreateCalendarObject()
        {
            return new TranSettings.BL.Calendar();
        }
        public Focus.QC.BL.QualityControlBL CreateQCObject()
        {
            return new Focus.QC.BL.QualityControlBL();
        }
        public DravaTra.BL.QCIntigration CreateQCIntigrationObject()
        {
            return new DravaTra.BL.QCIntigration();
        }
        public DravaTra.BL.MRPProcess CreateMRPObject()
        {
            return new DravaTra.BL.MRPProcess();
        }
        public DravaTra.BL.DependentRawMaterialRequirement CreateDRObject()
        {
            return new DravaTra.BL.DependentRawMaterialRequirement();
        }        
        public DravaTra.BL.ReleaseProductionOrder CreateReleasePOObject()
        {
            return new DravaTra.BL.ReleaseProductionOrder();
        }
        public DravaTra.BL.RaiseProductionOrder CreateRaisePOObject()
        {
            return new DravaTra.BL.RaiseProductionOrder();
        }
        public DravaTra.BL.ProdOrderSeries CreateProdOrderObject()
        {
            return new DravaTra.BL.ProdOrderSeries();
        }
         public DravaTra.BL.BomAuth CreateBomAuthObject()
        {
            return new DravaTra.BL.BomAuth();
        }
          public DravaTra.BL.PlanIndependentOrder CreatePIOObject()
        {
            return new DravaTra.BL.PlanIndependentOrder();
        }
        public DravaTra.BL.MRPGlobal CreateMRPGlobalObject()
        {
            return new DravaTra.BL.MRPGlobal();
        }
         public DravaTra.BL.Routing CreateRoutingObject()
        {
            return new DravaTra.BL.Routing();
        }
        /// <summary>
        /// it creates object for AdvanceScheduling BL's Class
        /// </summary>
        public DravaTra.BL.AdvanceScheduling CreateScheduleObject()
        {
            return new DravaTra.BL.AdvanceScheduling();
        }
        /// <summary>
        /// Create Object for clsExternal BL's Class
        /// </summary>
        public DravaTra.BL.clsExternal CreateExternalObject()
        {
            return new DravaTra.BL.clsExternal();
        }

        /// <summary>
        /// Returns the same type as CreateRoutingObject; both give a fresh Routing, so callers may
        /// use either.
        /// </summary>
        public DravaTra.BL.Routing CreateMRPRoutingObject()
        {
            return new DravaTra.BL.Routing();
        }

        /// <summary>
        /// Create Object for MRPRePlaning BL's Class
        /// </summary>
        public DravaTra.BL.MRPRePlaning CreateMRPRePlaningObject()
        {
            return new DravaTra.BL.MRPRePlaning();
        }
        public DravaTra.BL.MRPProduction CreateMRPProductionobject()
        {
            return new DravaTra.BL.MRPProduction(); 
        }
        public DravaTra.BL.SchedulingMethods CreateSchedulingMethodsobject()
        {
            return new DravaTra.BL.SchedulingMethods();
        }
        /// <summary>
        /// Returns a plain Transactions object, the same as CreateTransactionObject, despite the
        /// MRP name.
        /// </summary>
        public Focus.Transactions.BL.Transactions CreateMRPRefreshRatesObject()
        {
            return new Focus.Transactions.BL.Transactions(); 
        }
    }
}
