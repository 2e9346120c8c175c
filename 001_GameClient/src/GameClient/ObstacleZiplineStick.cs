/*
 * Moves the obstacle to info.worldPos before base Init, so the sorting order is computed from the
 * new position.
 */
using XPlugin.Data.Json;

namespace GameClient {
    public class ObstacleZiplineStick : ObstacleBase {
        public override void Init(ObstacleInfo info) {
            transform.position = info.worldPos;
            base.Init(info);
        }
    }
}
