/*
 * Shows a picture from a script node on a form: the constructor looks up the node's image bytes by
 * name, decodes them into a bitmap and places a PictureBox at the node's coordinates inside the
 * owner control. Decoding happens in ByteToImage, which turns the colour of the pixel at (1, 1)
 * transparent. If no bytes are found under the name, a trace message is written and the box is
 * added with no image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace ScriptParser
{
    class PictureViewModel : ObjectViewTextLink
    {
        PictureBox pictureBox;
        public PictureViewModel(PictureFuncNode node, Control owner, Dictionary<String, byte[]> images, ObjectViewTextLink parent)
        {
            fields = new List<UIChangeInfo>();
            pictureBox = new PictureBox();

            name = node.Ref.ToString();
            byte[] data;
            // Image keys are stored without the surrounding double quotes that the node's name may
            // carry.
            if (!images.TryGetValue(node.Name.Trim('\"'), out data))
            {
                System.Diagnostics.Trace.WriteLine("Изображение не найдено: " + node.Name + "\n");
            }
            else
            {
                  pictureBox.Image = ByteToImage(data);
                pictureBox.BackColor = Color.Transparent;
            }
            pictureBox.Location = new System.Drawing.Point(node.Left, node.Top);
            // The box is sized to the image only when decoding produced one; otherwise it keeps
            // the PictureBox default size.
            if (pictureBox.Image != null)
            {
                pictureBox.ClientSize = pictureBox.Image.Size;
            }
            owner.Controls.Add(pictureBox);
        }

        private Image ByteToImage(byte[] imageBytes)
        {
               MemoryStream stream = new MemoryStream(imageBytes, 0, imageBytes.Length);
            //Запись байтов в поток
            stream.Write(imageBytes, 0, imageBytes.Length);
            // Write leaves Position at the end of the stream, so it must go back to 0 or the
            // Bitmap constructor would read nothing.
            stream.Position = 0;
            //Формирование нового изображения
            Bitmap bitmap = new Bitmap(stream);
             // The colour of the pixel at (1, 1) is treated as the background colour, and every
             // pixel of that colour becomes transparent.
             Color transparent = bitmap.GetPixel(1, 1);
            bitmap.MakeTransparent(transparent);
            return bitmap;
        }

        public override void SetToUI()
        {
           
         
        }

        public override void LoadFromUI()
        {
        }



    }
}
