namespace VideoTexturePlugin
{
	/// <summary>
	/// Event data pairing a video texture with the result code of the operation on it.
	/// </summary>
	public class VideoTextureEventArgs
	{
		// Video texture object
		private VideoTexture video;

		// Result code data
		private ReturnCode result = ReturnCode.Failed;

		// Video texture event data constructor
		public VideoTextureEventArgs(VideoTexture tex, ReturnCode ret)
		{
			this.video = tex;
			// Both values are fixed at construction and read-only afterwards.
			this.result = ret;
		}

		// Video texture
		public VideoTexture Video
		{
			get
			{
				return video;
			}
		}

		// Result code value
		public ReturnCode Result
		{
			get
			{
				return result;
			}
		}
	}
}
