using UnityEngine;

namespace Cinemachine.PostFX
{
    /// <summary>
    /// RampAsset creation menu.
    /// </summary>
    [CreateAssetMenu]
    public class RampAsset : ScriptableObject
    {
        /// <summary>The height of the ramp:  0: bottom, 1: top</summary>
        public bool up = false;

        /// <summary>The actual gradient</summary>
        public Gradient gradient = new Gradient();

        /// <summary>Horizontal size of the asset that will be created</summary>
        public int size = 16;
        
        /// <summary>Create a new ramp for each new texture, or update an existing one?</summary>
        public bool overwriteExisting = true;
    }
}
