/*
 * Runs a swappable per-frame delegate from Update and offers coroutine helpers that call back
 * after a delay, on the next frame or at the end of the frame. IntervalAction and SetNothing
 * overwrite the same delegate, so only one per-frame routine runs at a time.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace UnityGame.Utility
{
    public abstract class ActionBase : MonoBehaviour {

        protected UnityAction _Update = Utility.Nothing;
        
        float _IntervalTimer = 0;

		protected virtual void Update() {
			_Update();
		}

		protected void SetNothing() {
			_Update = Utility.Nothing;
		}

		protected void DelayAction( float sec, UnityAction cb ) {
			StartCoroutine( DelayActionSub( sec, cb ) );
		}

		IEnumerator DelayActionSub( float sec, UnityAction cb  ){
			yield return new WaitForSeconds( sec );
			cb();
		}

        protected void NextFrameAction( UnityAction cb ) {
            StartCoroutine( NextFrameActionSub( cb ) );
        }

		IEnumerator NextFrameActionSub( UnityAction cb  ){
			yield return null;
			cb();
		}
        
        protected void IntervalAction( float sec, UnityAction cb, bool immediate = false )
        {
            _IntervalTimer = 0.0f;
            _Update = () =>
            {
                _IntervalTimer += Time.deltaTime;
                if( _IntervalTimer >= sec )
                {
                    // Reset to zero, not reduced by sec, so time past the threshold is not carried
                    // into the next interval.
                    _IntervalTimer = 0.0f;
                    cb();
                }
            };
            if( immediate )
            {
                cb();
            }
        }

		protected void CallEndOfFrame( UnityAction cb ) {
			StartCoroutine( CallEndOfFrameSub( cb ) );
		}

		IEnumerator CallEndOfFrameSub( UnityAction cb  ){
			yield return new WaitForEndOfFrame();
            cb?.Invoke();
		}
    }
}
