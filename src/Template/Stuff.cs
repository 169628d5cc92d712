/*
 * Template class whose Do waits about one second, then returns a fixed string.
 */
using System.Threading.Tasks;

namespace Galvoza.Template
{
    public class Stuff
    {
        public async Task<string> Do()
        {
            await Task.Delay(1000);
            return "Deone!";
        }
    }
}
