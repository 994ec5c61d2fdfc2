/*
 * A Button subclass that adds no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialButton : Button {

}
