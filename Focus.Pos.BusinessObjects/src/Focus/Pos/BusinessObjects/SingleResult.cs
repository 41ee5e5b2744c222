/*
 * A serializable carrier for one scalar result, with a separate slot each for int, double, bool,
 * string, DateTime and TimeSpan. The reader must know which slot the producer filled.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Focus.Pos.BusinessObjects
{
    #region Namespaces

    #endregion

    /// <summary>
    /// Unfilled slots keep their defaults: 0, 0.0, false, null, DateTime.MinValue and
    /// TimeSpan.Zero. An IResult of 0 therefore looks the same whether it was set or left alone.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SingleResult
    {
        #region Members

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int _iResult;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        double _fResult;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _bResult;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        String _sResult;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        DateTime _dResult;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        TimeSpan _tResult;

        #endregion

        #region Properties
        [DataMember]
        public int IResult { get { return _iResult; } set { _iResult = value; } }

        [DataMember]
        public double FResult { get { return _fResult; } set { _fResult = value; } }

        [DataMember]
        public bool BResult { get { return _bResult; } set { _bResult = value; } }

        [DataMember]
        public String SResult { get { return _sResult; } set { _sResult = value; } }

        [DataMember]
        public DateTime DResult { get { return _dResult; } set { _dResult = value; } }

        [DataMember]
        public TimeSpan TResult { get { return _tResult; } set { _tResult = value; } }
        #endregion
    }
}
