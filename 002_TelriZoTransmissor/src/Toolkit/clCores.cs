using System.Windows.Media;

namespace Zenlenex_Framework.WPF.Toolkit
{
    /// <summary>
    /// Tema de cores das janelas: cores base, de ação e de texto, com as posições (Tom*) das
    /// paradas do degradê quando IsLinear/IsLinearAcao.
    /// </summary>
    public class clCores
    {
        public Color Primaria { get; set; } = Color.FromRgb(0x1F, 0x4E, 0x79);
        public Color Secundaria { get; set; } = Color.FromRgb(0x2E, 0x75, 0xB6);
        public Color Texto { get; set; } = Colors.White;
        public Color PrimariaAcao { get; set; } = Color.FromRgb(0x2E, 0x75, 0xB6);
        public Color SecundariaAcao { get; set; } = Color.FromRgb(0x9D, 0xC3, 0xE6);
        public Color TextoAcao { get; set; } = Colors.White;
        public double TomPrimario { get; set; } = 0;
        public double TomSecundario { get; set; } = 1;
        public double TomPrimarioAcao { get; set; } = 0;
        public double TomSecundarioAcao { get; set; } = 1;
        public bool IsLinear { get; set; }
        public bool IsLinearAcao { get; set; }
    }
}
