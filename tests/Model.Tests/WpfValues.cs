namespace Model.Tests
{
    /// <summary>
    /// Test-time only: changes WpfStandins' copy of gen.cs so that Int32Collection (the OCR
    /// languages that the console's -read and the outputs pass to the engine) is a working list
    /// of numbers, a List&lt;int&gt; whose (disposable) Enumerator walks it, instead of throwing.
    /// </summary>
    static class WpfValues
    {
        /// <summary>
        /// The collection's key in the generator's type table, written with quotes so it can be
        /// pasted into the generated C# text.
        /// </summary>
        const string Collection = "\"PresentationCore:System.Windows.Media.Int32Collection\"";

        /// <summary>
        /// The nested Enumerator gets fields l (the list) and n (the position) once, plus an empty
        /// Dispose. GetEnumerator returns a zeroed Enumerator holding this list. MoveNext
        /// increments n and returns n &lt;= Count. Current returns l[n-1]. Any other member passes
        /// its arguments to the List&lt;int&gt; method of the same name. For a list [7, 9], n goes
        /// 1, 2, 3, giving 7, then 9, then false.
        /// </summary>
        public static string Patch(string gen) => gen
            .Replace("else baseT = mod.TypeSystem.Object;",
                "else baseT = i.Name == \"Int32Collection\" ? mod.ImportReference(typeof(List<int>)) : mod.TypeSystem.Object;")
            .Replace("mod.ImportReference(typeof(object).GetConstructor(Type.EmptyTypes))",
                "mod.ImportReference((i.Name == \"Int32Collection\" ? typeof(List<int>) : typeof(object)).GetConstructor(Type.EmptyTypes))")
            .Replace("            else if (!md.IsAbstract && i.Name == \"Application\"",
                "            else if (!md.IsAbstract && (Key(mr.DeclaringType) == " + Collection + " || i.Outer == " + Collection + "))\n" +
                "            { md.Attributes &= ~MethodAttributes.Virtual; var il = md.Body.GetILProcessor(); var list = typeof(List<int>);\n" +
                "              var et = types.Values.First(x => x.Outer == " + Collection + " && x.Name == \"Enumerator\").Def;\n" +
                "              if (!et.Fields.Any(f => f.Name == \"l\")) { et.Fields.Add(new FieldDefinition(\"l\", FieldAttributes.Public, types[" + Collection + "].Def)); et.Fields.Add(new FieldDefinition(\"n\", FieldAttributes.Public, mod.TypeSystem.Int32));\n" +
                "                et.Interfaces.Add(new InterfaceImplementation(mod.ImportReference(typeof(IDisposable)))); var d = new MethodDefinition(\"Dispose\", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.NewSlot | MethodAttributes.HideBySig, mod.TypeSystem.Void); d.Body.GetILProcessor().Emit(OpCodes.Ret); et.Methods.Add(d); }\n" +
                "              var fl = et.Fields.First(f => f.Name == \"l\"); var fn = et.Fields.First(f => f.Name == \"n\");\n" +
                "              if (mr.Name == \"GetEnumerator\") { md.Body.Variables.Add(new VariableDefinition(et)); md.Body.InitLocals = true; il.Emit(OpCodes.Ldloca_S, md.Body.Variables[0]); il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Stfld, fl); il.Emit(OpCodes.Ldloc_0); }\n" +
                "              else if (mr.Name == \"MoveNext\") { il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldfld, fn); il.Emit(OpCodes.Ldc_I4_1); il.Emit(OpCodes.Add); il.Emit(OpCodes.Stfld, fn);\n" +
                "                il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldfld, fn); il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldfld, fl); il.Emit(OpCodes.Call, mod.ImportReference(list.GetMethod(\"get_Count\"))); il.Emit(OpCodes.Cgt); il.Emit(OpCodes.Ldc_I4_0); il.Emit(OpCodes.Ceq); }\n" +
                "              else if (mr.Name == \"get_Current\") { il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldfld, fl); il.Emit(OpCodes.Ldarg_0); il.Emit(OpCodes.Ldfld, fn); il.Emit(OpCodes.Ldc_I4_1); il.Emit(OpCodes.Sub); il.Emit(OpCodes.Call, mod.ImportReference(list.GetMethod(\"get_Item\"))); }\n" +
                "              else { il.Emit(OpCodes.Ldarg_0); foreach (var p in md.Parameters) il.Emit(OpCodes.Ldarg, p); il.Emit(OpCodes.Call, mod.ImportReference(list.GetMethod(mr.Name))); }\n" +
                "              il.Emit(OpCodes.Ret); }\n" +
                "            else if (!md.IsAbstract && i.Name == \"Application\"");
    }
}
