/*
 * A panel whose Show only passes its arguments to the base class.
 */
using UnityEngine;

namespace Dordevel.UI
{
    public class SuperButton: AbstractPanel 
    {
        public override void Show(object[] args)
        {
            base.Show(args);
        }
    }

}
