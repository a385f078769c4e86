/*
 * Player record written to and read from the database as JSON. Each public field becomes a key of
 * the same name.
 */
using System.Collections.Generic;

public class PlayerData  
{
    public long updatedTicks;
    public string created;
    public string identifier;
    public int gamesPlayed;
    public int gold;
    public int collectedGold;
    public int totalGold;
    public int recordLength;
    public int maxEnergy;
    public int insectsKilled;
    public string username;
    public List<int> themes;
    public bool adsRemoved;
}
