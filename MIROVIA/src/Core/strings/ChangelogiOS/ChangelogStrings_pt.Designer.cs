namespace MIROVIA.Core.strings.ChangelogiOS {
    using System;
    
    
    /// <summary>
    ///   Uma classe de recurso de tipo de alta segurança, para pesquisar cadeias de caracteres localizadas etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // com a ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um nome de associado, edite o arquivo .ResX e execute ResGen novamente,
    // com a opção /str, ou recrie o projeto do VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ChangelogStrings_pt {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ChangelogStrings_pt() {
        }
        
        /// <summary>
        ///   Retorna a instância de ResourceManager armazenada em cache usada por essa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.Equals(null, resourceMan)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MIROVIA.Core.strings.ChangelogiOS.ChangelogStrings_pt", typeof(ChangelogStrings_pt).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitui a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recursos que usam essa classe de recurso de tipo de alta segurança.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Version002_0 {
            get {
                return ResourceManager.GetString("Version002_0", resourceCulture);
            }
        }
        
        public static string Version003_2 {
            get {
                return ResourceManager.GetString("Version003_2", resourceCulture);
            }
        }
        
        public static string Version004_0 {
            get {
                return ResourceManager.GetString("Version004_0", resourceCulture);
            }
        }
        
        public static string Version004_3 {
            get {
                return ResourceManager.GetString("Version004_3", resourceCulture);
            }
        }
        
        public static string Version004_5 {
            get {
                return ResourceManager.GetString("Version004_5", resourceCulture);
            }
        }
        
        public static string Version004_6 {
            get {
                return ResourceManager.GetString("Version004_6", resourceCulture);
            }
        }
        
        public static string Version004_8 {
            get {
                return ResourceManager.GetString("Version004_8", resourceCulture);
            }
        }
        
        public static string Version005_0 {
            get {
                return ResourceManager.GetString("Version005_0", resourceCulture);
            }
        }
        
        public static string Version005_1 {
            get {
                return ResourceManager.GetString("Version005_1", resourceCulture);
            }
        }
        
        public static string Version005_2 {
            get {
                return ResourceManager.GetString("Version005_2", resourceCulture);
            }
        }
        
        public static string Version005_3 {
            get {
                return ResourceManager.GetString("Version005_3", resourceCulture);
            }
        }
        
        public static string Version005_6 {
            get {
                return ResourceManager.GetString("Version005_6", resourceCulture);
            }
        }
        
        public static string Version005_9 {
            get {
                return ResourceManager.GetString("Version005_9", resourceCulture);
            }
        }
        
        public static string Version006_0 {
            get {
                return ResourceManager.GetString("Version006_0", resourceCulture);
            }
        }
        
        public static string Version006_2 {
            get {
                return ResourceManager.GetString("Version006_2", resourceCulture);
            }
        }
        
        public static string Version006_6 {
            get {
                return ResourceManager.GetString("Version006_6", resourceCulture);
            }
        }
        
        public static string Version007_9 {
            get {
                return ResourceManager.GetString("Version007_9", resourceCulture);
            }
        }
        
        public static string Version008_0 {
            get {
                return ResourceManager.GetString("Version008_0", resourceCulture);
            }
        }
        
        public static string Version008_9 {
            get {
                return ResourceManager.GetString("Version008_9", resourceCulture);
            }
        }
        
        public static string Version009_2 {
            get {
                return ResourceManager.GetString("Version009_2", resourceCulture);
            }
        }
        
        public static string Version009_3 {
            get {
                return ResourceManager.GetString("Version009_3", resourceCulture);
            }
        }
        
        public static string Version009_7 {
            get {
                return ResourceManager.GetString("Version009_7", resourceCulture);
            }
        }
        
        public static string Version009_9 {
            get {
                return ResourceManager.GetString("Version009_9", resourceCulture);
            }
        }
        
        public static string Version010_2 {
            get {
                return ResourceManager.GetString("Version010_2", resourceCulture);
            }
        }
        
        public static string Version010_3 {
            get {
                return ResourceManager.GetString("Version010_3", resourceCulture);
            }
        }
        
        public static string Version010_5 {
            get {
                return ResourceManager.GetString("Version010_5", resourceCulture);
            }
        }
        
        public static string Version010_8 {
            get {
                return ResourceManager.GetString("Version010_8", resourceCulture);
            }
        }
        
        public static string Version011_4 {
            get {
                return ResourceManager.GetString("Version011_4", resourceCulture);
            }
        }
        
        public static string Version011_5 {
            get {
                return ResourceManager.GetString("Version011_5", resourceCulture);
            }
        }
        
        public static string Version011_6 {
            get {
                return ResourceManager.GetString("Version011_6", resourceCulture);
            }
        }
        
        public static string Version012_0 {
            get {
                return ResourceManager.GetString("Version012_0", resourceCulture);
            }
        }
        
        public static string Version012_3 {
            get {
                return ResourceManager.GetString("Version012_3", resourceCulture);
            }
        }
        
        public static string Version012_4 {
            get {
                return ResourceManager.GetString("Version012_4", resourceCulture);
            }
        }
        
        public static string Version012_5 {
            get {
                return ResourceManager.GetString("Version012_5", resourceCulture);
            }
        }
        
        public static string Version012_6 {
            get {
                return ResourceManager.GetString("Version012_6", resourceCulture);
            }
        }
        
        public static string Version012_8_2 {
            get {
                return ResourceManager.GetString("Version012_8_2", resourceCulture);
            }
        }
        
        public static string Version012_9 {
            get {
                return ResourceManager.GetString("Version012_9", resourceCulture);
            }
        }
        
        public static string Version013_0 {
            get {
                return ResourceManager.GetString("Version013_0", resourceCulture);
            }
        }
        
        public static string Version013_1 {
            get {
                return ResourceManager.GetString("Version013_1", resourceCulture);
            }
        }
        
        public static string Version013_2 {
            get {
                return ResourceManager.GetString("Version013_2", resourceCulture);
            }
        }
        
        public static string Version013_3 {
            get {
                return ResourceManager.GetString("Version013_3", resourceCulture);
            }
        }
        
        public static string Version013_4 {
            get {
                return ResourceManager.GetString("Version013_4", resourceCulture);
            }
        }
        
        public static string Version013_5 {
            get {
                return ResourceManager.GetString("Version013_5", resourceCulture);
            }
        }
        
        public static string Version013_6 {
            get {
                return ResourceManager.GetString("Version013_6", resourceCulture);
            }
        }
        
        public static string Version013_7 {
            get {
                return ResourceManager.GetString("Version013_7", resourceCulture);
            }
        }
        
        public static string Version014_0 {
            get {
                return ResourceManager.GetString("Version014_0", resourceCulture);
            }
        }
        
        public static string Version014_2 {
            get {
                return ResourceManager.GetString("Version014_2", resourceCulture);
            }
        }
        
        public static string Version014_3 {
            get {
                return ResourceManager.GetString("Version014_3", resourceCulture);
            }
        }
        
        public static string Version014_4 {
            get {
                return ResourceManager.GetString("Version014_4", resourceCulture);
            }
        }
        
        public static string Version014_5 {
            get {
                return ResourceManager.GetString("Version014_5", resourceCulture);
            }
        }
        
        public static string Version014_6 {
            get {
                return ResourceManager.GetString("Version014_6", resourceCulture);
            }
        }
        
        public static string Version014_7 {
            get {
                return ResourceManager.GetString("Version014_7", resourceCulture);
            }
        }
        
        public static string Version014_8 {
            get {
                return ResourceManager.GetString("Version014_8", resourceCulture);
            }
        }
        
        public static string Version014_9 {
            get {
                return ResourceManager.GetString("Version014_9", resourceCulture);
            }
        }
        
        public static string Version015_1 {
            get {
                return ResourceManager.GetString("Version015_1", resourceCulture);
            }
        }
        
        public static string Version015_2 {
            get {
                return ResourceManager.GetString("Version015_2", resourceCulture);
            }
        }
        
        public static string Version015_3 {
            get {
                return ResourceManager.GetString("Version015_3", resourceCulture);
            }
        }
        
        public static string Version015_4 {
            get {
                return ResourceManager.GetString("Version015_4", resourceCulture);
            }
        }
        
        public static string Version015_5 {
            get {
                return ResourceManager.GetString("Version015_5", resourceCulture);
            }
        }
        
        public static string Version015_6 {
            get {
                return ResourceManager.GetString("Version015_6", resourceCulture);
            }
        }
        
        public static string Version015_7 {
            get {
                return ResourceManager.GetString("Version015_7", resourceCulture);
            }
        }
        
        public static string Version015_8 {
            get {
                return ResourceManager.GetString("Version015_8", resourceCulture);
            }
        }
        
        public static string Version015_9 {
            get {
                return ResourceManager.GetString("Version015_9", resourceCulture);
            }
        }
        
        public static string Version016_0 {
            get {
                return ResourceManager.GetString("Version016_0", resourceCulture);
            }
        }
        
        public static string Version016_2 {
            get {
                return ResourceManager.GetString("Version016_2", resourceCulture);
            }
        }
        
        public static string Version016_3 {
            get {
                return ResourceManager.GetString("Version016_3", resourceCulture);
            }
        }
        
        public static string Version016_6 {
            get {
                return ResourceManager.GetString("Version016_6", resourceCulture);
            }
        }
        
        public static string Version016_7 {
            get {
                return ResourceManager.GetString("Version016_7", resourceCulture);
            }
        }
    }
}
