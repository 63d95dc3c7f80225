using Player;
using UnityEngine;
using Xunit;

namespace Tests.Fixes
{
    // Simulations that rest on what only their scene held (an array's length, a placement, a setting), given at Start.
    public class SceneHeldValuesTests
    {
        static bool Active(string field, params int[] children)
        {
            var t = Driver.Find(field).transform;
            foreach (var i in children) t = t.GetChild(i);
            return t.gameObject.activeSelf;
        }

        [Fact]
        public void FatTestShowsAnOilPatchForDriedCoconut()
        {
            // The scene held one specimen a tab (5), dried coconut's holding fat
            Driver.Start("GARNOVO060203_FatTest", PelmeLix.SimulationType.NonGuided, "specimens.Length=5", "specimens[0].containsFat=true");
            Driver.Press("crush1");
            Driver.Wait(6);
            Driver.Press("test1");
            Driver.Wait(6);
            Assert.True(Active("tr_paperSetup", 0, 1));    // the oil label
            Assert.False(Active("tr_paperSetup", 0, 2));   // not the water label
        }
    }
}
