/*
 * Initializes the Amplitude analytics SDK once for each distinct key, so repeat calls with the
 * same key skip re-initialization.
 */
using UnityEngine;

namespace Dordevel
{
	public class AnalyticsLoader
	{
		private string amplitudeId;

		public void InitAmplitude(string amplitudeId)
		{
			// The first call always proceeds because the field starts null, and a null argument
			// throws here.
			if (!amplitudeId.Equals(this.amplitudeId))
			{

				this.amplitudeId = amplitudeId;

				Amplitude.Instance.setOptOut(DordevelLocator.getPlugin().CanShowPersonalizedAds);
				Amplitude.Instance.logging = false;
				Amplitude.Instance.init(amplitudeId);

				Debug.Log("Init amplitude " + amplitudeId);
			}
		}
	}
}
