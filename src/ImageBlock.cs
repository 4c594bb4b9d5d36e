
/*
 * Stores characteristic configuration whose uuid the DeviceForm constructor builds with
 * TiBaseUuid128Fwd(Image_Block_UUID); oadUtils must be created first because that call uses it.
 */
using GaldaRo;

namespace BTool
{
    public class ImageBlock
    {
        private ImageBlock() { }

        public DataUtils dataUtils = new DataUtils();

        public ImageBlock(BTool.Forms.DeviceForm deviceForm)
        {
            oadUtils = new OadUtils(deviceForm);
            charCfgInfo.uuid =
                dataUtils.GetStringFromBytes(oadUtils.TiBaseUuid128Fwd((ushort)OadAttrInfo.ServiceDescUuid.Image_Block_UUID), string.Empty, false);
        }

        OadUtils oadUtils;

        public OadAttrInfo.CharCfgInfo charCfgInfo = new OadAttrInfo.CharCfgInfo();
    }
}
