namespace TelsaTra.Pages
{
	/// <summary>
	/// A prerequisite's outcome on the prerequisites page: a Warning lets the install go on, a Failed one does not.
	/// </summary>
	enum Status
	{
		Passed,
		Failed,
		Warning
	}
}
