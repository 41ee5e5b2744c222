using System;

namespace Focus.Common.DataStructs
{
    /// <summary>
    /// Whether a log entry starts (Create) or completes an action.
    /// </summary>
    public enum AuditActionType
    {
        Create,
        /// <summary>Starts an entry: the same as Create (UpdateLog adds the row).</summary>
        Start = Create,
        End,
        /// <summary>Starts an entry as well (the same as Create).</summary>
        Insert = Create,
        Save,
        /// <summary>The authorization's audit: an entry starts (as Create) and exits (as End).</summary>
        Log_Entry = Create,
        Log_Exit = End,
        /// <summary>A screen opened (Access), a record viewed, a failed action, an audit-trail action; numbered on.</summary>
        Access = Save + 1,
        View,
        Error,
        AuditActionLog,
        /// <summary>The masters' entries: a delete (RawData) or API save (Update) starts an entry
        /// (as Create), OtherSuccess closes it (as End).</summary>
        RawData = Create,
        Update = Create,
        OtherSuccess = End,
        /// <summary>011's reminders start an entry with Add (as Create); their closing Update is the masters' one above.</summary>
        Add = Create,
        /// <summary>011's letters of credit: a view starts an entry (Information, ColumnDataViewInFocusApplication,
        /// as Create) and DataView closes it (as End).</summary>
        Information = Create,
        ColumnDataViewInFocusApplication = Create,
        DataView = End,
        /// <summary>011's credit management: a delete starts an entry (as Create); a success, a selection
        /// or an edit closes one (as End).</summary>
        Delete = Create,
        Success = End,
        Select = End,
        Edit = End,
        /// <summary>023's approval list: an entry starts a log (as Create).</summary>
        Entry = Create,
        // The price books' entries (006's PriceBook): a log's start and end as Start/End, its outcomes as Save/Error (Success, as 011 has it, closes an entry).
        StartWriting = Start,
        Finish = End,
        Read = View,
        Successful_Attempt = Save,
        UnSuccessful_Attempt = Error,
        // 008's budgets: an attempt, an open, a fetch or a log starts an entry (as Create); a control, a
        // record fetched, a view or a response closes one (as End); None as Create.
        Attempt = Create,
        Open = Create,
        Fetch = Create,
        Log = Create,
        None = Create,
        Control = End,
        FetchRecord = End,
        _View = End,
        _Response = End,
        // 008's PDC conversion: the screen entered starts an entry, its exit or a view closes one.
        Enter = Create,
        Exit = End,
        ViewSuccess = End,
        // 008's allocations: a save per document starts an entry (as Create) and its success closes
        // it (as End); a view left without saving closes one (as End).
        UpdateByUserAssigned = Create,
        Successful = End,
        ActionWithoutSaving = End
    }
}
