/*
 * Provides one shared instance whose read-only isDestroyed flag is never assigned here and stays
 * false.
 */
using UnityEngine;

public class DriverUIRootMgr
{
    private bool _isDestroyed;

    private DriverUIRootMgr() { }
    private static readonly DriverUIRootMgr _instance = new DriverUIRootMgr();
    public static DriverUIRootMgr instance { get { return _instance; } }
    public bool isDestroyed { get { return _isDestroyed; } }
}
