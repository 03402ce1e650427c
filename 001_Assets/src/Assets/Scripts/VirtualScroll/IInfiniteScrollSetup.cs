using UnityEngine;

/// <summary>
/// Callbacks a scroll view calls after creating its items and on each item refresh.
/// </summary>
public interface IInfiniteScrollSetup {

	/// <summary>
	/// Called when post insentiate items
	/// </summary>
	void OnPostSetupItems();

	/// <summary>
	/// Called when update items
	/// </summary>
	/// <param name="itemCount">Item count.</param>
	/// <param name="obj">Object.</param>
	void OnUpdateItem(int itemCount, GameObject obj);
}
