/*
 * Declares an obstacle kind that only inherits ObstacleBase behaviour.
 */
namespace GameClient {
    public class ObstacleAdTreasure : ObstacleBase {
        
    }
}
