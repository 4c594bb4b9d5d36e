/*
 * Describes an image by its length, byte contents and kind.
 */
namespace BTool {
	public interface IImage {
		uint length { get; }

		System.Collections.Generic.List<byte> oadImage { get; }

		ImageType Type { get; }
	}

	public enum ImageType {
		BIM = 0,
		MCUBOOT = 1,
	}
}
