using System.Windows.Forms;
using System.Windows.Forms.Design;


namespace CommonCustomControlLib
{
}
