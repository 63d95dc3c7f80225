/*
 * Places a mirror with Normal and Tip children beside a RayDiagram component added at run time,
 * then reads back the incident and reflected lines it draws.
 */
using Player;
using UnityEngine;
using Xunit;

namespace Tests.Grade8
{
    // Grade 8 light: the ray diagram component, as a scene holds it.
    public class LightTests
    {
        [Fact]
        public void RayDiagramDrawsItsRayToTheMirrorAndBack()
        {
            Driver.Start("GARNOVO081601_LawsOfReflection");
            var ray = Driver.Add("Ray", "GARNOVO081604_RayDiagram");
            var mirror = new GameObject("Mirror");
            mirror.AddComponent<BoxCollider>();
            mirror.transform.position = new Vector3(-3, 0, 0);
            new GameObject("Normal").transform.SetParent(mirror.transform);
            var tip = new GameObject("Tip").transform;
            tip.SetParent(mirror.transform.GetChild(0));
            tip.localPosition = new Vector3(1, 0, 0); // the mirror's normal, facing the ray
            Driver.Wait(0.1f);
            var incident = ray.GetComponent<LineRenderer>();
            var reflected = ray.transform.GetChild(0).GetComponent<LineRenderer>();
            // The incident line stops at x -2.5, half a unit before the mirror's centre at -3, on
            // the face of a box collider of the default unit size.
            Assert.Equal(new Vector3(-2.5f, 0, 0), incident.GetPosition(1));
            Assert.Equal(new Vector3(7.5f, 0, 0), reflected.GetPosition(1)); // straight back, 10 units
        }
    }
}
