/*
 * Model bound from the posted form, holding only a Name string.
 */
using System.Web;

namespace WebTestCaptcha.Model
{
   public class SimpleModel
   {
      public string Name { get; set; }
   }
}
