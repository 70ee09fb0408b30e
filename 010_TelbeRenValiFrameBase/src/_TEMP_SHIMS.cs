namespace TelbeRen.ValiFrame.Base { public class VFConnectionSetup { public VFConnectionSetup(){} } }
