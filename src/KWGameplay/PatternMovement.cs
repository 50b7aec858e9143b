/*
 * Animates its own transform's local position, rotation (as Euler angles) or scale between
 * m_initial and m_end, or moves it along a Spline, over m_duration seconds shaped by m_curve; the
 * DELAY type only lets time pass. Play seeds the timer, loop count, direction and callback, and
 * Update then advances the timer each frame and writes the eased value. At the end of a pass
 * Update either restarts the pass, counting down loops and flipping direction when ping-ponging,
 * or stops and hands the leftover time to the callback. Stop clears the run and can snap the
 * transform back to its start pose.
 */
namespace KWGameplay
{
    using UnityEngine;

    public class PatternMovement : MonoBehaviour
    {

		public enum TYPE
		{
			DELAY,
			ROTATION,
			SCALE,
			POSITION,
			SPLINE
		}

		public enum DirectionVector
		{
			UP,
			DOWN,
			FORWARD,
			BACKWARD,
			LEFT,
			RIGHT,
		}


		/// <summary>
		/// Selects which transform channel Update and Stop drive; DELAY writes nothing and only
		/// measures m_duration.
		/// </summary>
		[SerializeField]
		private TYPE m_type;

		/// <summary>
		/// Start and end values for POSITION, ROTATION and SCALE; rotations are Euler angles passed
		/// to Quaternion.Euler.
		/// </summary>
		[SerializeField]
		private Vector3 m_initial;
		[SerializeField]
		private Vector3 m_end = Vector3.one;

		/// <summary>
		/// When set, each completed loop flips m_internalReversed so the next pass runs back toward
		/// the other end.
		/// </summary>
		[SerializeField]
		private bool m_pingpong;

		[SerializeField]
		private bool m_reversed;
		[SerializeField]
		private float m_duration;
		/// <summary>
		/// Extra passes after the first; a negative value keeps looping because Update decrements
		/// it away from zero.
		/// </summary>
		[SerializeField]
		private int m_loops;

		[SerializeField]
		private AnimationCurve m_curve;

		/// <summary>
		/// Timer value every pass starts from; a pass ends when the timer reaches m_initialTime +
		/// m_duration.
		/// </summary>
		[SerializeField]
		private float m_initialTime;
		[SerializeField]
		private float m_timeOffset;

		[SerializeField]
		private bool m_playAtStart;

		[Header("Spline only")]
		[SerializeField]
		private Spline m_spline;
		[SerializeField]
		private DirectionVector m_rotationDirectionVector;
		[SerializeField]
		private bool m_orientateToSplineDirection;

		[SerializeField]
		private Color m_directionColour = Color.green;

	// Internal variables
		private float m_timer;
		private bool m_active;
		/// <summary>
		/// Direction of the pass being played, seeded from m_reversed by Play and Stop and toggled
		/// by PlayBackwards and ping-pong.
		/// </summary>
		private bool m_internalReversed;

		private int m_currentLoops;

		System.Action<float> m_callback;

		/// <summary>
		/// Scales Time.deltaTime in Update; it is only set by Play, so a run must start through
		/// Play or PlayBackwards.
		/// </summary>
		private float m_speedMultiplier;

		// Properties
		//---------------------------------------------------------------
		public int Loops { get { return m_loops; } }
		public TYPE PatternType { get { return m_type; } }
		public bool PlayAtStart { get { return m_playAtStart; } }
		public float Duration { get { return m_duration; } }
		public Vector3 Initial { get { return m_initial; } }
		public Vector3 End { get { return m_end; } }
		public DirectionVector RotationDirectionVector { get { return m_rotationDirectionVector; } set {m_rotationDirectionVector = value;}}
		public bool Orientate { get { return m_orientateToSplineDirection; } set {m_orientateToSplineDirection = value;}}


		// Methods
		//---------------------------------------------------------------
		void Awake()
		{
			// A Pattern component on the same object switches off autoplay, looping, the time
			// offset and ping-pong here.
			Pattern pattern = GetComponent<Pattern>();

			if (pattern != null )
			{
				m_playAtStart = false;
				m_loops = 0;
				m_timeOffset = 0.0f;
				m_pingpong = false;
			}
		}

		public Vector3 GetStart()
		{
			return m_initial;
		}

		public Vector3 GetEnd()
		{
			return m_end;
		}

		public void SetLoops(int loops)
		{
			m_loops = loops;
		}

		public void Start()
		{
			// Autoplay starts with no completion callback, offset by m_timeOffset.
			if (PlayAtStart)
				Play(null, m_timeOffset);
		}

		public void SetEditorValues(Color direction)
		{
			m_directionColour = direction;
		}

		public TYPE GetPatternType()
		{
			return m_type;
		}

		public void PlayBackwards(System.Action<float> callback, float timeOffset = 0.0f, float speedMultiplier = 1.0f)
		{
			// Play resets m_internalReversed to m_reversed, so the flip has to come after it to
			// take effect.
			Play(callback, timeOffset, speedMultiplier);

			m_internalReversed = !m_reversed;
		}

		public void Stop(bool reset = true)
		{
			m_timer = m_initialTime;
			m_internalReversed = m_reversed;
			m_active = false;

			// Restores the full loop count so a later Play or resume starts fresh.
			m_currentLoops = m_loops;

			if (reset)
			{
				switch(m_type)
				{
					case TYPE.POSITION:
					{
						transform.localPosition = m_initial;
						break;
					}

					case TYPE.ROTATION:
					{
						transform.localRotation = Quaternion.Euler(m_initial);
						break;
					}

					case TYPE.SCALE:
					{
						transform.localScale = m_initial;
						break;
					}

					// A spline reset puts the object on the spline's start point and clears its
					// rotation; DELAY has no case and leaves the transform alone.
					case TYPE.SPLINE:
					{
						transform.localPosition = m_spline.GetPoint(0.0f);
						transform.localRotation = Quaternion.identity;
						break;
					}
				}

			}
		}

		public void Pause()
		{
			m_active = false;
		}

		public void Play(System.Action<float> callback, float timeOffset = 0.0f, float speedMultiplier = 1.0f)
		{
			// The offset is added on top of m_initialTime, so a positive offset starts the pass
			// partway through.
			m_timer = m_initialTime;
			m_timer += timeOffset;

			m_internalReversed = m_reversed;
			m_active = true;

			m_callback = callback;

			m_currentLoops = m_loops;

			m_speedMultiplier = speedMultiplier;
		}

		void Update()
		{
			if (m_active)
			{
				// The value is written only while the pass is running; the end-of-pass check below
				// runs on the same frame the timer crosses the end.
				if (m_timer < m_duration + m_initialTime)
				{
					m_timer += Time.deltaTime * m_speedMultiplier;

					float time = m_timer;

					// With a positive m_initialTime, times past m_duration wrap back by one
					// duration: for duration 2 and initial time 1, a timer of 2.5 gives time 0.5
					// and ratio 0.25.
					if (time > m_duration && m_initialTime > 0.0f)
					{
						time -= m_duration;
					}

					if (m_type != TYPE.DELAY)
					{
						float ratio = time / m_duration;
						// Clamping makes the frame that overshoots the end write exactly the end
						// value before the pass completes.
						ratio = Mathf.Min(ratio, 1.0f);

						Vector3 value = Vector3.zero;

						switch (m_type)
						{
							case TYPE.POSITION:
							{
								value = GetValue(ratio);
								transform.localPosition = value;
								break;
							}

							case TYPE.ROTATION:
							{
								value = GetValue(ratio);
								transform.localRotation = Quaternion.Euler(value);
								break;
							}

							case TYPE.SCALE:
							{
								value = GetValue(ratio);
								transform.localScale = value;
								break;
							}

							case TYPE.SPLINE:
							{
								// Unlike GetValue, the spline path reverses the input to the curve
								// (1 - ratio) rather than swapping endpoints, so reversing also
								// mirrors the easing.
								float ratio2 = m_curve.Evaluate(m_internalReversed ? 1.0f - ratio : ratio);
								transform.localPosition = m_spline.GetPoint(ratio2);

								if (m_orientateToSplineDirection)
								{
									SplineRotation(ratio2);
								}
								break;
							}
						}
					}
				}

				if (m_timer >= (m_duration + m_initialTime))
				{
					// Time beyond the end is carried over: with duration 2 and initial time 0, a
					// timer of 2.1 starts the next pass at 0.1 or is passed to the callback as
					// 0.1.
					float overflow = m_timer - (m_duration + m_initialTime);

					if (m_currentLoops > 0 || m_currentLoops < 0)
					{
						m_currentLoops--;
						m_timer = m_initialTime + overflow;

						if (m_pingpong)
						{
							m_internalReversed = !m_internalReversed;
						}
					}
					else
					{
						m_active = false;
						m_callback?.Invoke(overflow);
					}
				}
			}
		}

		/// <summary>
		/// Turns the object to face along the spline tangent at the given parameter, using the
		/// chosen axis of its current orientation as the up hint for LookAt.
		/// </summary>
		void SplineRotation(float distanceAlongSpline)
		{
			Vector3 dirVector = Vector3.zero;

			switch(RotationDirectionVector)
			{
				case DirectionVector.UP: { dirVector = transform.up;          break; }
				case DirectionVector.DOWN: { dirVector = -transform.up;       break; }
				case DirectionVector.LEFT: { dirVector = -transform.right;    break; }
				case DirectionVector.RIGHT: { dirVector = transform.right;    break; }
				case DirectionVector.FORWARD: { dirVector = transform.forward; break; }
				case DirectionVector.BACKWARD: { dirVector = -transform.forward; break; }
			}

			transform.LookAt(transform.localPosition + GetSplineDirection(distanceAlongSpline), dirVector);
		}

		/// <summary>
		/// Eases the ratio through m_curve, then lerps from start to end, or from end to start when
		/// playing reversed.
		/// </summary>
		Vector3 GetValue(float ratio)
		{
			Vector3 value;

			if (m_internalReversed)
			{
				value = Vector3.Lerp(m_end, m_initial, m_curve.Evaluate(ratio));
			}
			else
			{
				value = Vector3.Lerp(m_initial, m_end, m_curve.Evaluate(ratio));
			}

			return value;
		}

		/// <summary>
		/// Grab methods copy the current transform into an endpoint so values can be captured from
		/// a posed object.
		/// </summary>
		public void GrabRotationEnd()
		{
			m_end = transform.localRotation.eulerAngles;
		}

		public void GrabRotationInitial()
		{
			m_initial = transform.localRotation.eulerAngles;
		}

		public void GrabScaleEnd()
		{
			m_end = transform.localScale;
		}

		public void GrabScaleInitial()
		{
			m_initial = transform.localScale;
		}

		public void SetPositionEnd(Vector3 pos)
		{
			m_end = pos;
		}

		public void SetPositionInitial(Vector3 pos)
		{
			m_initial = pos;
		}

		/// <summary>
		/// Shifts both endpoints equally, keeping the distance travelled the same.
		/// </summary>
		public void ApplyOffset(Vector3 offset)
		{
			m_initial += offset;
			m_end += offset;
		}



		public Vector3 GetSplinePoint(float t)
		{
			return m_spline.GetPoint(t);
		}

		public Vector3 GetSplineDirection(float t)
		{
			// Normalised, so callers get a direction without the spline's speed at t.
			return m_spline.GetVelocity(t).normalized;
		}

		public int GetSplineCount()
		{
			return m_spline.CurveCount;
		}

		public Color GetSplineDirectionColour()
		{
			return m_directionColour;
		}

    }
}
