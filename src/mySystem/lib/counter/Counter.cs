/*
 * A frame counter: every call to count() is one tick, and every `interval` ticks one "pass" is
 * counted. Objects use the pass count as an animation frame or a timer, and the flag, which flips
 * on every pass, for blinking.
 */
namespace mySystem.lib.counter
{
	public class Counter
	{
		private int interval_;
		private int time_;
		private int passCount_;
		private bool flag_;
		private int step_ = 1;

		/// <param name="interval">ticks per pass</param>
		public Counter(int interval)
		{
			interval_ = interval;
		}

		public void setInterval(int interval)
		{
			interval_ = interval;
		}

		/// <summary>One tick; on every interval-th tick the pass count goes up and the flag flips.</summary>
		public void count()
		{
			if (tick())
			{
				passCount_++;
			}
		}

		/// <summary>Counts one tick and returns the blink flag (on for one pass, off for the next).</summary>
		public bool countType2()
		{
			count();
			return flag_;
		}

		/// <summary>
		/// Counts one tick and keeps the pass count within 0 to max: when reverse is false it wraps
		/// from max back to 0; when true it runs back and forth between 0 and max.
		/// </summary>
		public void countTypePassCountLoop(bool reverse, int max)
		{
			if (!tick())
			{
				return;
			}
			if (!reverse)
			{
				passCount_++;
				if (passCount_ > max)
				{
					passCount_ = 0;
				}
				return;
			}
			passCount_ += step_;
			if (passCount_ >= max)
			{
				passCount_ = max;
				step_ = -1;
			}
			else if (passCount_ <= 0)
			{
				passCount_ = 0;
				step_ = 1;
			}
		}

		/// <summary>Puts the pass count back to 0 once it has gone past max.</summary>
		public void autoResetPassCount(int max)
		{
			if (passCount_ > max)
			{
				passCount_ = 0;
			}
		}

		public int getPassCount()
		{
			return passCount_;
		}

		public bool getFlag()
		{
			return flag_;
		}

		/// <summary>Clears ticks, pass count and flag.</summary>
		public void reset()
		{
			time_ = 0;
			passCount_ = 0;
			flag_ = false;
			step_ = 1;
		}

		/// <summary>Restarts the current interval, so the next pass comes a full interval from now.</summary>
		public void resetNextTime()
		{
			time_ = 0;
		}

		public void resetPassCount()
		{
			passCount_ = 0;
		}

		// One tick; true when it completes an interval (the flag flips then).
		private bool tick()
		{
			time_++;
			if (time_ < interval_)
			{
				return false;
			}
			time_ = 0;
			flag_ = !flag_;
			return true;
		}
	}
}
