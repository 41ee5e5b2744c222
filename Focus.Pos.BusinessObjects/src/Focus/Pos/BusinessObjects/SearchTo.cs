namespace Focus.Pos.BusinessObjects
{
	/// <summary>
	/// Used for searching both member record and waiter record
	/// </summary>
	public enum SearchTo
	{
		/// <summary>
		/// ToEmployee is 0 and therefore the default.
		/// </summary>
		ToEmployee,
		ToWaiter
	}
}
