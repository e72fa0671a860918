/// <summary>
/// Exposes a read-only text description through ItemDescription for implementers to supply.
/// </summary>
public interface IDescription
{
	public string ItemDescription { get; }
}
