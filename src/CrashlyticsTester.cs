/*
 * Throws a test exception from Update on the first frame and then on every 61st frame, because the
 * counter resets to 60 and counts down to 0 before throwing again.
 */
using UnityEngine;
using System;

public class CrashlyticsTester : MonoBehaviour
{
    int updatesBeforeException;
    // Use this for initialization
    void Start()
    {
        updatesBeforeException = 0;
    }

    // Update is called once per frame
    void Update()
    {
        throwExceptionEvery60Updates();
    }

    void throwExceptionEvery60Updates()
    {
        if (updatesBeforeException > 0)
            --updatesBeforeException;
        else
        {
            updatesBeforeException = 60;
            throw new Exception("test exception please ignore");
        }
    }
}
