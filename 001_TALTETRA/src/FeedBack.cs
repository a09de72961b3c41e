namespace TALTETRA;

/// <summary>
/// Represents TALTETRA.FeedBack object
/// </summary>
public class FeedBack {
	/// <summary>
	/// Gets or sets the value for Root
	/// </summary>
	public string Root { get; set; }
	/// <summary>
	/// Gets or sets the value for Caption
	/// Caption for Alerts
	/// </summary>
	public string Caption { get; set; }
	/// <summary>
	/// Gets or sets the value for Action
	/// </summary>
	public string Action { get; set; }
	/// <summary>
	/// Gets or sets the value for Message
	/// This is the alert message
	/// </summary>
	public string Message { get; set; }
	/// <summary>
	/// Gets or sets the value for Successful
	/// This is the status of the request
	/// </summary>
	public bool Successful { get; set; }
}

/// <summary>
/// Represents TALTETRA.ResponseFeedBack object
/// </summary>
public class ResponseFeedBack {
	/// <summary>
	/// Gets or sets the value for Reference
	/// </summary>
	public string Reference { get; set; }
	/// <summary>
	/// Gets or sets the value for Message
	/// This is the alert message
	/// </summary>
	public string Message { get; set; }
	/// <summary>
	/// Gets or sets the value for Successful
	/// This is the status of the request
	/// </summary>
	public bool Successful { get; set; }
}

/// <summary>
/// Plain holder for two counts, paid and not paid.
/// </summary>
public class PaymentStatus {
	public int NotPaid { get; set; }
	public int Paid { get; set; }
}
