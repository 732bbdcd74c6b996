/*
 * Pairs a display label with a tinyWRAP preferred-video-size enum value, and keeps a fixed shared
 * list of four such pairs. Callers read Text for the label and Value for the
 * tmedia_pref_video_size_t setting. Each label spells out the pixel dimensions of its size.
 */
using org.doubango.tinyWRAP;

namespace LoginModule.Model
{
	public class PrefVideoSize
	{
		private readonly string _text;
		private readonly tmedia_pref_video_size_t _value;

		/// <summary>
		/// Both fields are readonly and set only here, so an instance never changes after
		/// construction.
		/// </summary>
		public PrefVideoSize(string text, tmedia_pref_video_size_t value)
		{
			this._text = text;
			this._value = value;
		}

		public string Text
		{
			get {return _text; }
		}

		public tmedia_pref_video_size_t Value
		{
			get { return _value; }
		}

		/// <summary>
		/// Ordered from smallest to largest resolution: index 0 is QVGA (320 x 240), index 1 VGA,
		/// index 2 720P and index 3 is 1080P (1920 x 1080). The array is built once when the class
		/// is first used and shared by all callers.
		/// </summary>
		public static readonly PrefVideoSize[] _prefVideoSizeValues = new[]
		                                                            	{
		                                                            		new PrefVideoSize("QVGA (320 x 240)",
		                                                            		                  tmedia_pref_video_size_t.
		                                                            		                  	tmedia_pref_video_size_qvga),
		                                                            		new PrefVideoSize("VGA (640 x 480)",
		                                                            		                  tmedia_pref_video_size_t.
		                                                            		                  	tmedia_pref_video_size_vga),
		                                                            		new PrefVideoSize("720P (1280 x 720)",
		                                                            		                  tmedia_pref_video_size_t.
		                                                            		                  	tmedia_pref_video_size_720p),
		                                                            		new PrefVideoSize("1080P (1920 x 1080)",
		                                                            		                  tmedia_pref_video_size_t.
		                                                            		                  	tmedia_pref_video_size_1080p),
		                                                            	};
	}
}
