/*
 * Lists the supported screen aspect ratios and the two device orientations.
 */
using UnityEngine;

public enum AspectRatio
{
  Aspect3by2,
  Aspect16by9,
  Aspect16by10
}

public enum Orientation
{
  Portrait,
  Landscape
}
