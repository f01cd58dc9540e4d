/*
 * Gives lazily created shared access, and in Call turns the argument bytes into Base64 text
 * alongside a function name.
 */
using UnityEngine;
using System;

public class UnityInter
{
    static UnityInter _Instance = null;
    public UnityInter()
    {
    }

    public static UnityInter Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new UnityInter();
            }

            return _Instance;
        }
    }

    public void Call(string funcName, byte[] args)
    {
        // A null args array throws ArgumentNullException.
        string argsBase64 = Convert.ToBase64String(args);
    }
}
