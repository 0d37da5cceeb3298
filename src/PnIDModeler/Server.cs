/*
 * Lists server targets; NoServer is -1 and the three environments are 0 to 2.
 */
namespace PnIDModeler
{ 
    public enum Server
    {
        NoServer = -1,
        ProductionServer = 0,
        StagingServer = 1,
        DevelopmentServer = 2
    }
}
