namespace TelriZo.Transmissor.wsTransmissor {
    


    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void retXMLTransmissorCompletedEventHandler(object sender, retXMLTransmissorCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9221.0")]
    public delegate void evProcessarXMLTransmissorCompletedEventHandler(object sender, evProcessarXMLTransmissorCompletedEventArgs e);
}
