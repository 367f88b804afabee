/*
 * Serializable data holder pairing a name with two Transform slots.
 */
using System;
using UnityEngine;

[Serializable]
public class tmpfornow {
    public String name;

    public Transform[] Custom = new Transform[2];
}
