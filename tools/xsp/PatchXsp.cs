// Writes a copy of xsp4.exe whose references to the removed Mono.Security.Protocol.Tls types point at the small
// assembly MonoSecurityTls.dll. Usage: PatchXsp.exe <xsp4.exe> <MonoSecurityTls.dll> <output xsp4.exe>
using System.Linq;
using Mono.Cecil;

public static class PatchXsp
{
    public static void Main(string[] args)
    {
        var module = ModuleDefinition.ReadModule(args[0]);
        var tls = AssemblyNameReference.Parse(AssemblyDefinition.ReadAssembly(args[1]).FullName);
        module.AssemblyReferences.Add(tls);
        foreach (var type in module.GetTypeReferences().Where(t => t.Namespace == "Mono.Security.Protocol.Tls"))
            type.Scope = tls;
        module.Write(args[2]);
    }
}
