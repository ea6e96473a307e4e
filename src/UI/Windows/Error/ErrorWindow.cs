/*
 * Window that displays the error message passed to Init by forwarding it to a string event.
 */
using Assets.Scripts.Utils;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Windows.Error
{
    public class ErrorWindow : Window
    {
        public UnityEventString updateErrorMessge;
        
        public void Init(string errorMessage)
        {
            updateErrorMessge.Invoke(errorMessage);
        }
    }
}
