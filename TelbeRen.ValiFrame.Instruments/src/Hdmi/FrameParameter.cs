using System;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Globalization;

namespace TelbeRen.ValiFrame.Instruments.Hdmi
{
	/// <summary>
	/// Parameters used to describe HDMI frame parameters
	/// </summary>
	[Serializable()]	
	public class FrameParameter
	{
		/// <summary>Horizontal SIZE in pixel</summary>
		[Category("Frame Size")]
		[Description("Horizontal Resolution")]		
		public int HResolution {get {return m_HResolution;}
			set {m_HResolution = value; GenerateModeString();}}
		int m_HResolution;
		/// <summary>Vertical size in lines</summary>
		[Category("Frame Size")]
		[Description("Vertical Resolution")]		
		public int VResolution {get {return m_VResolution;}
			set {m_VResolution = value; GenerateModeString();}}
		int m_VResolution;
		int m_Code;
		bool m_Interlaced;
		AspectRatioE m_AspectRatio;
		int m_HBlank;
		int m_VBlank;
		int m_PixelRepetition;
		int m_PreHCounter;
		int m_SignalHCounter;
		int m_PreVCounter;
		int m_SignalVCounter;
		double m_FrameRate;
		byte m_FrlRateByteCode;
		int m_LaneCount;
		/// <summary>
		/// Special vertical resolution values that switch GenerateModeString away from the normal
		/// "WxH" label. In these modes HResolution holds the PRBS polynome or line length, not a
		/// width.
		/// </summary>
		public const int TmdsHardwarePrbsVresolution = 9285;
		public const int TmdsSoftwarePrbsVresolution = 9286;
		public const int FrlSoftwarePrbsVresolution  = 9287;
		/// <summary>
		/// Marks the fixed-rate-link test mode. The label is built from Code+200 and from LaneCount
		/// instead of the resolution.
		/// </summary>
		public const int FrlTestModeVresolution      = -1337;
		
		/// <summary>
		/// Converts video identification codes to and from their text form ("H" and "M" prefixes for negative codes).
		/// </summary>
		public class VideoCodeConverter : Int32Converter
		{
			public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
			{
				return false;
			}
			public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
			{
				return false;
			}
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(string))
					return true;
				return base.CanConvertTo (context, destinationType);
			}
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				// Negative codes split into two text forms. From -1 to -99 the form is "H" plus
				// the magnitude, so -5 gives "H5". At -100 and below the form is "M" plus the
				// magnitude less 100, so -103 gives "M3". ConvertFrom reverses both forms.
				if ((value is int) && (destinationType == typeof(string)))
				{
					int i = (int) value;
					if (i >= 0)
						return value.ToString();
					else
						if (i <= -100)
						return "M"+(-(i+100));
					else
						return "H"+ (-i);
				}
				return base.ConvertTo (context, culture, value, destinationType);
			}

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					// Text is upper-cased first, so "h5" and "H5" both parse to -5. Text that
					// fails to parse falls through to the Int32Converter base.
					string s = ((string) value).ToUpper();
					int i;
					if (s.StartsWith("M"))
					{
						// Reverses the "M" form, so "M3" gives -3-100 = -103.
						if (int.TryParse(s.Substring(1), out i))
							return -i-100;
					}else if (s.StartsWith("H"))
					{
						if (int.TryParse(s.Substring(1), out i))
							return -i;
					}else if (int.TryParse(s, out i))
						return i;
				}
				return base.ConvertFrom (context, culture, value);
			}
		}

		/// <summary>Empty Constructor</summary>
		public FrameParameter()
		{
		}

		/// <summary>
		/// Cloning constructor.
		/// </summary>
		/// <param name="fp">Frame parameter to clone</param>
		public FrameParameter(FrameParameter fp)
		{
			// The cloning constructor copies the backing fields directly, so GenerateModeString is
			// not run. m_Mode is copied as it is instead of being rebuilt.
			m_HResolution = fp.HResolution;
			m_VResolution = fp.VResolution;
			m_Interlaced = fp.Interlaced;
			m_Code = fp.Code;
			m_AspectRatio = fp.AspectRatio;
			m_HBlank = fp.HBlank;
			m_VBlank = fp.VBlank;
			m_PixelRepetition = fp.PixelRepetition;
			m_PreHCounter = fp.PreHCounter;
			m_SignalHCounter = fp.SignalHCounter;
			m_PreVCounter = fp.PreVCounter;
			m_SignalVCounter = fp.SignalVCounter;
			m_VHighActive = fp.VHighActive;
			m_HHighActive = fp.HHighActive;
			m_FrameRate = fp.FrameRate;
			m_Mode = fp.Mode;
			m_FrlRateByteCode = fp.FrlRateByteCode;
			m_LaneCount = fp.LaneCount;
		}

		/// <summary>
		/// returns a string identifying the current mode (read-only)
		/// </summary>
		[XmlIgnore]
		[ReadOnly(true)]
		public string Mode {get{return m_Mode;} set{m_Mode = value;}}
		/// <summary>
		/// Starts empty and is only filled by GenerateModeString. It is excluded from XML
		/// serialization and is rebuilt when the setters that call GenerateModeString run.
		/// </summary>
		string m_Mode = "";

		/// <summary>
		/// generate a frame parameter structure
		/// </summary>
		/// <param name="frameRate">framerate</param>
		/// <param name="hResolution">width in pixel</param>
		/// <param name="vResolution">height in pixel</param>
		/// <param name="colorDepth">color depth in bit per channel</param>
		/// <param name="colorMode">used colorspace</param>
		/// <param name="interlaced">2:1 interlaced</param>
		/// <param name="code">VIC as defined by CEA-861 D/E</param>
		/// <param name="aspectRatio">aspect ratio</param>
		/// <param name="hBlank">number of pixels in h-blank</param>
		/// <param name="vBlank">number of lines in v-blank</param>
		/// <param name="pixelRepetition">number of pixel repetitions</param>
		/// <param name="hFront">videotiming.horizontal Frontporch in pixel clock cycles</param>
		/// <param name="hSync">videotiming.horizontal Syncpulse in pixel clock cycles</param>
		/// <param name="vFront">videotiming.vertical Frontporch in linecycles</param>
		/// <param name="vSync">videotiming.vertical Syncpulse in linecycles</param>
		public FrameParameter(double frameRate, int hResolution, int vResolution, ColorDepthE colorDepth, ColorSpaceE colorMode, bool interlaced, int code, AspectRatioE aspectRatio, int hBlank, int vBlank, int pixelRepetition, int hFront, int hSync, int vFront, int vSync)
			: this()
		{
			// Each setter here that calls GenerateModeString rebuilds the label from fields that
			// may not be assigned yet. Only the final explicit call sees every value.
			FrameRate = frameRate;
			HResolution = hResolution;
			VResolution = vResolution;
			Interlaced = interlaced;
			Code = code;
			AspectRatio = aspectRatio;
			HBlank = hBlank;
			VBlank = vBlank;
			PixelRepetition = pixelRepetition;
			PreHCounter = hFront;
			SignalHCounter = hSync;
			PreVCounter = vFront;
			SignalVCounter = vSync;
			VHighActive = true;
			HHighActive = true;
			GenerateModeString();
		}
	
		/// <summary>
		/// This constructor never sets FrameRate, so it stays 0 and the label ends in " @ 0 Hz".
		/// </summary>
		public FrameParameter(int code, int hResolution, int vResolution, ColorDepthE colorDepth, bool interlaced)
		{
			HResolution = hResolution;
			VResolution = vResolution;
			Interlaced = interlaced;
			Code = code;
			HBlank = 0;
			VBlank = 0;
			PixelRepetition = 0;
			PreHCounter = 0;
			SignalHCounter = 0;
			PreVCounter = 0;
			SignalVCounter = 0;
			VHighActive = true;
			HHighActive = true;
			AspectRatio = AspectRatioE.A4_3;
			GenerateModeString();
		}
		/// <param name="vic">VIC as defined by CEA-861 D/E</param>
		/// <param name="hResolution">width in pixel</param>
		/// <param name="vResolution">height in pixel</param>
		/// <param name="interlaced">2:1 interlaced</param>
		/// <param name="frameRate">framerate</param>
		/// <param name="aspectRatio">aspect ratio</param>
		/// <param name="hFront">videotiming.horizontal Frontporch in pixel clock cycles</param>
		/// <param name="hSync">videotiming.horizontal Syncpulse in pixel clock cycles</param>
		/// <param name="hBlank">>number of pixels in h-blank</param>
		/// <param name="hActiveHigh">HSync. active high</param>
		/// <param name="vFront">videotiming.vertical Frontporch in linecycles</param>
		/// <param name="vSync">videotiming.vertical Syncpulse in linecycles</param>
		/// <param name="vBlank">number of lines in v-blank</param>
		/// <param name="vActiveHigh">VSync. active high</param>
		/// <param name="pixelRepetition">number of pixel repetitions</param>
		public FrameParameter(int vic, int hResolution, int vResolution, bool interlaced, double frameRate, AspectRatioE aspectRatio, int hFront, int hSync, int hBlank, bool hActiveHigh, int vFront, int vSync, int vBlank, bool vActiveHigh, int pixelRepetition)
		{
			Code = vic;
			HResolution = hResolution;
			VResolution = vResolution;
			Interlaced = interlaced;
			FrameRate = frameRate;
			AspectRatio = aspectRatio;
			PreHCounter = hFront;
			SignalHCounter = hSync;
			HBlank = hBlank;
			HHighActive = hActiveHigh;
			PreVCounter =vFront;
			SignalVCounter = vSync;
			VBlank = vBlank;
			VHighActive = vActiveHigh;
			PixelRepetition = pixelRepetition;
			GenerateModeString();
		}

		/// <summary>
		/// creates a mode with FRL rate and lane count
		/// </summary>
		/// <param name="code">video identification code</param>
		/// <param name="hResolution">width in pixel, or PRBS polynome for PRBS modes</param>
		/// <param name="vResolution">height in lines, or one of the special PRBS/FRL v-resolution values</param>
		/// <param name="frameRate">framerate</param>
		/// <param name="frlRateByteCode">FRL rate byte code</param>
		/// <param name="laneCount">number of lanes</param>
		public FrameParameter(int code, int hResolution, int vResolution, double frameRate, byte frlRateByteCode, int laneCount)
		{
			Code = code;
			HResolution = hResolution;
			VResolution = vResolution;
			FrameRate = frameRate;
			FrlRateByteCode = frlRateByteCode;
			LaneCount = laneCount;
			// The label depends on LaneCount, which is set last, so it is rebuilt here after every
			// field is in place.
			GenerateModeString();
		}

		/// <summary>
		/// get/set the FRL rate byte code
		/// </summary>
		public byte FrlRateByteCode
		{
			get { return m_FrlRateByteCode; }
			set {m_FrlRateByteCode = value; GenerateModeString();}
		}
		
		/// <summary>
		/// get/set the lane count
		/// </summary>
		public int LaneCount
		{
			get { return m_LaneCount; }
			set {m_LaneCount = value; GenerateModeString();}
		}

		/// <summary>
		/// Framerate in Hz
		/// </summary>
		[Description("Video Frame Rate")]
		public double FrameRate
		{
			get {return m_FrameRate;}
			set {m_FrameRate = value;GenerateModeString();}
		}
		/// <summary>Identification code as defined by CEA-861 D/E.</summary>
		[Category("General")]
		[Description("Video Identification Code")]
		[TypeConverter(typeof(VideoCodeConverter))]
		public int Code
		{
			get{return m_Code;}
			set{m_Code = value;GenerateModeString();}
		}
		/// <summary>
		/// Setters from here down do not refresh Mode, because the label only uses resolution,
		/// code, frame rate, interlacing and lane count.
		/// </summary>
		[Category("Frame Size")]
		[Description("Horizontal Blanking [pixel]")]
		public int HBlank
		{
			get {return m_HBlank;}
			set {m_HBlank = value;}
		}
		[Category("Frame Size")]
		[Description("Vertical Blanking [pixel]")]
		public int VBlank 
		{
			get {return m_VBlank;}
			set {m_VBlank = value;}
		}
		[Category("General")]
		[Description("Pixel Repetiton")]
		public int PixelRepetition 
		{
			get {return m_PixelRepetition;}
			set {m_PixelRepetition = value;}
		}
		[Category("Misc")]
		[Description("Number of pixels before HSync is active")]
		public int PreHCounter 
		{
			get {return m_PreHCounter;}
			set {m_PreHCounter = value;}
		}
		[Category("Misc")]
		[Description("Number of pixels HSync is active")]
		public int SignalHCounter 
		{
			get {return m_SignalHCounter;}
			set {m_SignalHCounter = value;}
		}
		[Category("Misc")]
		[Description("Number of pixels before VSync is active")]
		public int PreVCounter 
		{
			get {return m_PreVCounter;}
			set {m_PreVCounter = value;}
		}
		[Category("Misc")]
		[Description("Number of pixels VSync is active")]
		public int SignalVCounter 
		{
			get {return m_SignalVCounter;}
			set {m_SignalVCounter = value;}
		}
		[Description("Interlaced or Progressive")]
		public bool Interlaced
		{
			get{return m_Interlaced;}
			set{m_Interlaced = value;GenerateModeString();}
		}
		bool m_VHighActive = true;
		[Category("Misc")]
		[Description("VSync. active high")]
		public bool VHighActive 
		{
			get {return m_VHighActive;}
			set {m_VHighActive = value;}
		}
		bool m_HHighActive = true;
		[Category("Misc")]
		[Description("HSync. active high")]
		public bool HHighActive 
		{
			get {return m_HHighActive;}
			set {m_HHighActive = value;}
		}
		[Category("Misc")]
		[Description("Aspect Ratio")]
		public AspectRatioE AspectRatio
		{
			get {return m_AspectRatio;}
			set {m_AspectRatio = value;}
		}

		void SetPrbsMode(int polynome, double dataRate)
		{
			m_Mode = Code+": PRBS"+polynome+"@"+dataRate+"MHz";
		}

		void SetFrlMode(int lineLength, double dataRate, int laneCount)
		{
			// Code+200 gives the FRL number, so Code -203 gives "FRL3". FrameRate is read here as
			// a bit rate in bit/s and is shown in whole Gbit/s. For example, 6e9 gives "6 GBit/s".
			m_Mode = "FRL"+(Math.Abs(Code+200).ToString("D1"))+" ("+laneCount+" Lanes) : RXSB33PAT @ "+Convert.ToInt32(dataRate/1000000000)+" GBit/s";
		}

		void SetFrlPrbsMode(int polynome, double dataRate)
		{
			m_Mode = Code+": FRL PRBS"+polynome+"@"+dataRate+"MHz";
		}

		void GenerateModeString()
		{
			// The special vertical values are checked before the normal format, so a PRBS or FRL
			// mode never gets a "WxH" label.
			if ((VResolution == TmdsHardwarePrbsVresolution) || (VResolution == TmdsSoftwarePrbsVresolution))
			{
				SetPrbsMode(HResolution, FrameRate);
				return;
			}
			if (VResolution == FrlSoftwarePrbsVresolution)
			{
				SetFrlPrbsMode(HResolution, FrameRate);
				return;
			}
			if (VResolution == FrlTestModeVresolution)
			{
				SetFrlMode(HResolution, FrameRate, LaneCount);
				return;
			}
			// Negative codes get an "H" prefix with at least two digits, so -5 becomes "H05: ...".
			// Codes at -100 and below are shown here as "H" plus the full magnitude, not in the
			// converter's "M" form.
			if (Code <0)
				m_Mode = "H"+Math.Abs(Code).ToString("D2")+": "+HResolution+"x"+VResolution;
			else
				m_Mode = Code.ToString("D2")+": "+HResolution+"x"+VResolution;
			if (Interlaced)
				m_Mode += "i";
			else 
				m_Mode += "p";
			// The frame rate is formatted with the current culture's default double formatting,
			// for example " @ 59.94 Hz".
			m_Mode += " @ "+FrameRate +" Hz";
		}

		/// <summary>
		/// This mode is a deep copy of the current mode
		/// </summary>
		/// <returns></returns>
		public FrameParameter Copy()
		{
			// Copy only duplicates fields of value type and strings, so the result shares no
			// mutable state with this object.
			var ret = new FrameParameter(this);
			return ret;
		}

		/// <summary>
		/// Check if colorspace is yCbCr 420 or not
		/// </summary>
		public  bool IsYCbCr420ColorSpace(ColorSpaceE ce)
		{
			if ((ce == ColorSpaceE.YCbCr420_601_full_range
				|| ce == ColorSpaceE.YCbCr420_601_limited_range
				|| ce == ColorSpaceE.YCbCr420_709_full_range
				|| ce == ColorSpaceE.YCbCr420_709_limited_range))
				return true;
			return false;
		}
		public  bool IsxvYCCColorSpace(ColorSpaceE ce)
		{
			if ((ce == ColorSpaceE.xvYCbCr444_601_full_range
				|| ce == ColorSpaceE.xvYCbCr444_601_limited_range
				|| ce == ColorSpaceE.xvYCbCr444_709_full_range
				|| ce == ColorSpaceE.xvYCbCr444_709_limited_range))
				return true;
			return false;
		}
	}
}
