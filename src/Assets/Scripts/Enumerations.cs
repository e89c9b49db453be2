/// <summary>
/// Enumerated types to be used in the different classes.
/// </summary>

public enum LanguageCode {
    Swedish, English // Swedish is preset marked as 0 due to order
}

public enum ProfileOperation {
	Read,
	Write,
}

public enum TextId {
	/// <summary>
	/// Members are numbered by position, so reordering changes their integer values.
	/// </summary>
	Start,
	Stop,
	Time,
	Length,
	Frequency,
}
