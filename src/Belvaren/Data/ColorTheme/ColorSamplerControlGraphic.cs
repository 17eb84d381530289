/*
 * Paints a UI Graphic with the color chosen by the shared color sampler logic. The Graphic is
 * taken from the serialized field, or looked up on the same GameObject when that field is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvaren.Data.ColorTheme
{
    public class ColorSamplerControlGraphic : ColorSamplerControlBase
    {
        [SerializeField]
        private Graphic _myGraphic;
        public Graphic MyGraphic
        {
            get
            {
                // This lookup covers instances where Reset never filled the field.
                if (_myGraphic == null)
                {
                    _myGraphic = GetComponent<Graphic>();
                }
                return _myGraphic;
            }
        }

        private void Reset()
        {
            _myGraphic = GetComponent<Graphic>();
        }

        public override void ApplyExplicitColor(Color color)
        {
            MyGraphic.color = color;
        }
    }
}
