/*
 * Factories call CheckUIElementType before casting. It requires the exact type, so an instance of
 * a subclass throws, while null passes the check unchanged.
 */
using System;
using System.Windows.Forms;

namespace QuabeTro.Windows.Forms.CommandManagement
{
    public class UIAdapterServices
    {
        public static void CheckUIElementType(object uiElement, Type type)
        {            
            if(uiElement != null && !type.Equals(uiElement.GetType()))
            {
                throw new System.InvalidOperationException(string.Format("{0} is not a valid type. Expected was {1}.",uiElement.GetType().FullName,type.FullName));
            }
        }
    }
}
