using UnityEngine;

/// <summary>
/// Callback signature for server commands; it takes no arguments and returns nothing.
/// </summary>
public delegate void ServerCommandDelegate();
