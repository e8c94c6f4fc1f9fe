/*
 * Serializable record of an int F and an UpgradesData U, built in the constructor.
 */
using Lanretor.Journal;
using Lanretor.Util;
using System;

[Serializable]
public class RivrData {


    public int F;//Friends
    public UpgradesData U;

    public RivrData() {
        U = new UpgradesData();
    }

} //RivrData
