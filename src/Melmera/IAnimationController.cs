/*
 * Receives enter, update and exit callbacks for an Animator state, together with its layer index.
 */
using UnityEngine;

namespace Melmera
{
  public interface IAnimationController 
  {
    void OnStateEnter (AnimatorStateInfo stateInfo, int layerIndex);
    void OnStateExit (AnimatorStateInfo stateInfo, int layerIndex);
    void OnStateUpdate (AnimatorStateInfo stateInfo, int layerIndex);
  }
}
