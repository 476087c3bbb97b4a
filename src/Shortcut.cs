/*
 * Holds a built-in table of Windows and common application shortcuts, each with its key text, a
 * Turkish description, a category, a condition and a locked flag. WinShortcut is a plain data
 * record, and Catalog.All is the single static list, built once when Catalog is first used. Key
 * texts use the names of Keys2's tables and Combo's modifier order (Win, Ctrl, Alt, Shift), and
 * conditions use the same "her" default as Rule.Condition, with "masaustu" as the only other value
 * here.
 */
namespace FenraLio {
    /// <summary>
    /// One catalog entry with public fields and no behaviour; the key lives only as text in Combo,
    /// plus SoloVk for a few entries whose text Keys2.Parse cannot turn into a key.
    /// </summary>
    public class WinShortcut {
        /// <summary>
        /// Combo is not unique: "Ctrl+N", "F5", "F2", "Alt+F4" and "Ctrl+Shift+N" each appear
        /// twice, once with Condition "masaustu" under Masaüstü and once with "her" under another
        /// category, and both parse to the same key, so Condition tells them apart. Parse followed
        /// by Keys2.Combo does not always give the text back: "Win+." parses to vk 190 with the Win
        /// mask, and Combo writes "Win+Nokta" from the names table.
        /// </summary>
        public string Combo, Desc, Category, Condition;
        /// <summary>
        /// Set on 8 entries: Fn tuşları, Win+L, Ctrl+Alt+Delete, Win, Alt, Alt+Shift, Ctrl+Shift
        /// and Caps Lock; every entry with a nonzero SoloVk is among them.
        /// </summary>
        public bool Locked;
        /// <summary>
        /// Nonzero on five entries: Win 0x5B, Alt 0xA4, Alt+Shift 0xA0, Ctrl+Shift 0xA2 and Caps
        /// Lock 0x14. The first four are codes Keys2.IsModifier accepts, and Keys2.Parse returns
        /// false for their text: "Alt+Shift" splits into "Alt" and "Shift", and "Shift" as the key
        /// part is neither an alias, a single character nor F plus a number, so vk stays 0. "Caps
        /// Lock" does parse, to 20, which equals its 0x14.
        /// </summary>
        public int SoloVk;
        /// <summary>
        /// Unless given, an entry is unlocked, has condition "her" and solo key 0; the list below
        /// passes only the ones it needs through the named arguments locked:, cond: and solo:,
        /// after combo, description and category in that order.
        /// </summary>
        public WinShortcut(string combo, string desc, string cat, bool locked = false, string cond = "her", int solo = 0) {
            Combo = combo; Desc = desc; Category = cat; Locked = locked; Condition = cond; SoloVk = solo;
        }
    }

    /// <summary>
    /// Keys2.Parse reads most Combo texts here; it returns false for "Copilot", "Fn tuşları",
    /// "Win", "Alt", "Alt+Shift" and "Ctrl+Shift" ("Fn tuşları" starts with F, but "n tuşları" is
    /// no number). Some texts depend on its special paths: "Ses -" and "Ses +" match the
    /// whole-string lookup before any split, "Win++" and "Ctrl++" go through the "++" rewrite to
    /// Plus (187), and "Win+Boşluk" and "Ctrl+Geri Sil" use Turkish aliases (32 and 8).
    /// </summary>
    public static class Catalog {
        /// <summary>
        /// readonly fixes only the field; the List itself can still be added to or changed. Entries
        /// keep this order, with the Copilot and Fn entries first, and categories are not
        /// contiguous, since later blocks add more Windows, Genel, Pencereler and Dosya Gezgini
        /// entries after the first groups. Categories used are Dizüstü, Masaüstü, Windows,
        /// Pencereler, Genel, Dosya Gezgini, Tarayıcı, F tuşları, Metin and Medya.
        /// </summary>
        public static readonly System.Collections.Generic.List<WinShortcut> All = new System.Collections.Generic.List<WinShortcut>() {
            // Dizüstü / Copilot (en üstte)
            new WinShortcut("Copilot","Copilot'u açar (Copilot Tuşu sekmesinden değiştirin)","Dizüstü"),
            new WinShortcut("Fn tuşları","Parlaklık, ses, ekran ışığı gibi Fn tuşları donanımda çalışır, buradan değiştirilemez","Dizüstü",locked:true),
            // Masaüstü
            new WinShortcut("Ctrl+N","Masaüstündeyken yeni bir Dosya Gezgini penceresi açar","Masaüstü",cond:"masaustu"),
            new WinShortcut("Ctrl+Shift+N","Masaüstünde yeni klasör oluşturur","Masaüstü",cond:"masaustu"),
            new WinShortcut("F5","Masaüstünü yeniler","Masaüstü",cond:"masaustu"),
            new WinShortcut("Alt+F4","Masaüstündeyken 'Windows'u kapat' penceresini açar","Masaüstü",cond:"masaustu"),
            new WinShortcut("F2","Seçili simgeyi yeniden adlandırır","Masaüstü",cond:"masaustu"),
            // Windows
            new WinShortcut("Win+D","Masaüstünü gösterir / gizler","Windows"),
            new WinShortcut("Win+E","Dosya Gezgini'ni açar","Windows"),
            new WinShortcut("Win+R","Çalıştır penceresini açar","Windows"),
            new WinShortcut("Win+I","Ayarlar'ı açar","Windows"),
            new WinShortcut("Win+S","Arama'yı açar","Windows"),
            new WinShortcut("Win+A","Hızlı ayarları açar (Wi-Fi, ses, Bluetooth)","Windows"),
            new WinShortcut("Win+N","Bildirimleri ve takvimi açar","Windows"),
            new WinShortcut("Win+V","Pano geçmişini açar","Windows"),
            new WinShortcut("Win+.","Emoji ve simge panelini açar","Windows"),
            new WinShortcut("Win+Shift+S","Ekran alıntısı alır","Windows"),
            new WinShortcut("Print Screen","Ekran Alıntısı Aracı'nı açar","Windows"),
            new WinShortcut("Win+Tab","Görev görünümünü açar","Windows"),
            new WinShortcut("Win+M","Tüm pencereleri simge durumuna küçültür","Windows"),
            new WinShortcut("Win+X","Hızlı bağlantı (sağ tık Başlat) menüsünü açar","Windows"),
            new WinShortcut("Win+P","Yansıtma (ikinci ekran) seçeneklerini açar","Windows"),
            new WinShortcut("Win+K","Kablosuz ekrana / ses cihazına bağlanır","Windows"),
            new WinShortcut("Win+H","Sesle yazmayı başlatır","Windows"),
            new WinShortcut("Win+G","Xbox Game Bar'ı açar","Windows"),
            new WinShortcut("Win+Alt+R","Oyun / ekran kaydını başlatır veya durdurur","Windows"),
            new WinShortcut("Win+Pause","Sistem bilgisini açar","Windows"),
            new WinShortcut("Win+B","Görev çubuğundaki bildirim alanına odaklanır","Windows"),
            new WinShortcut("Win+T","Görev çubuğundaki uygulamalar arasında gezinir","Windows"),
            new WinShortcut("Win+1","Görev çubuğundaki 1. uygulamayı açar (2-9 da aynı)","Windows"),
            new WinShortcut("Win+Boşluk","Klavye dilini değiştirir","Windows"),
            new WinShortcut("Win+Virgül","Masaüstüne kısaca göz atar","Windows"),
            new WinShortcut("Win++","Büyüteç'i açar / yakınlaştırır","Windows"),
            new WinShortcut("Win+Ctrl+Enter","Ekran Okuyucusu'nu açar / kapatır","Windows"),
            new WinShortcut("Win+Ctrl+Shift+B","Ekran sürücüsünü yeniden başlatır (donmuş ekranda)","Windows"),
            new WinShortcut("Win+L","Bilgisayarı kilitler (Windows korur, değiştirilemez)","Windows",locked:true),
            new WinShortcut("Ctrl+Alt+Delete","Güvenlik ekranını açar (Windows korur, değiştirilemez)","Windows",locked:true),
            new WinShortcut("Ctrl+Shift+Esc","Görev Yöneticisi'ni açar","Windows"),
            new WinShortcut("Alt+Tab","Açık pencereler arasında geçiş yapar","Windows"),
            // Pencere düzeni
            new WinShortcut("Win+Yukarı","Pencereyi ekranı kaplayacak şekilde büyütür","Pencereler"),
            new WinShortcut("Win+Aşağı","Pencereyi küçültür","Pencereler"),
            new WinShortcut("Win+Sol","Pencereyi sola yaslar","Pencereler"),
            new WinShortcut("Win+Sağ","Pencereyi sağa yaslar","Pencereler"),
            new WinShortcut("Win+Z","Yaslama düzenlerini açar","Pencereler"),
            new WinShortcut("Win+Shift+Sol","Pencereyi soldaki ekrana taşır","Pencereler"),
            new WinShortcut("Win+Shift+Sağ","Pencereyi sağdaki ekrana taşır","Pencereler"),
            new WinShortcut("Win+Ctrl+D","Yeni sanal masaüstü ekler","Pencereler"),
            new WinShortcut("Win+Ctrl+Sol","Önceki sanal masaüstüne geçer","Pencereler"),
            new WinShortcut("Win+Ctrl+Sağ","Sonraki sanal masaüstüne geçer","Pencereler"),
            new WinShortcut("Win+Ctrl+F4","Geçerli sanal masaüstünü kapatır","Pencereler"),
            new WinShortcut("Alt+F4","Etkin uygulamayı kapatır","Pencereler"),
            // Genel
            new WinShortcut("Ctrl+C","Kopyalar","Genel"),
            new WinShortcut("Ctrl+X","Keser","Genel"),
            new WinShortcut("Ctrl+V","Yapıştırır","Genel"),
            new WinShortcut("Ctrl+Z","Geri alır","Genel"),
            new WinShortcut("Ctrl+Y","Yineler","Genel"),
            new WinShortcut("Ctrl+A","Tümünü seçer","Genel"),
            new WinShortcut("Ctrl+S","Kaydeder (çoğu uygulamada)","Genel"),
            new WinShortcut("Ctrl+P","Yazdırır","Genel"),
            new WinShortcut("Ctrl+F","Bul","Genel"),
            new WinShortcut("Ctrl+N","Yeni pencere / belge (uygulamaya göre)","Genel"),
            new WinShortcut("Ctrl+W","Pencereyi veya sekmeyi kapatır","Genel"),
            new WinShortcut("F2","Seçili dosyayı yeniden adlandırır","Dosya Gezgini"),
            new WinShortcut("F5","Yeniler","Genel"),
            new WinShortcut("Alt+Enter","Seçili dosyanın özelliklerini açar","Dosya Gezgini"),
            new WinShortcut("Shift+Delete","Geri dönüşüm kutusuna atmadan siler","Dosya Gezgini"),
            new WinShortcut("Ctrl+Shift+N","Yeni klasör oluşturur","Dosya Gezgini"),
            new WinShortcut("Alt+Yukarı","Üst klasöre çıkar","Dosya Gezgini"),
            new WinShortcut("Alt+Sol","Geri gider","Dosya Gezgini"),
            new WinShortcut("Ctrl+T","Yeni sekme","Tarayıcı"),
            new WinShortcut("Ctrl+Shift+T","Son kapatılan sekmeyi geri açar","Tarayıcı"),
            new WinShortcut("Ctrl+Tab","Sonraki sekmeye geçer","Tarayıcı"),
            new WinShortcut("Ctrl+L","Adres çubuğuna gider","Tarayıcı"),
            new WinShortcut("Ctrl+D","Sayfayı yer imlerine ekler","Tarayıcı"),
            new WinShortcut("Ctrl+H","Geçmişi açar","Tarayıcı"),
            new WinShortcut("Ctrl+J","İndirilenleri açar","Tarayıcı"),
            new WinShortcut("Ctrl+Shift+Delete","Tarama verilerini temizler","Tarayıcı"),
            new WinShortcut("F11","Tam ekran","Tarayıcı"),
            new WinShortcut("Win","Başlat menüsünü açar","Windows",locked:true,solo:0x5B),
            new WinShortcut("Alt","Uygulamanın menü çubuğunu seçer","Genel",locked:true,solo:0xA4),
            new WinShortcut("Alt+Shift","Klavye dilini değiştirir (açıksa)","Windows",locked:true,solo:0xA0),
            new WinShortcut("Ctrl+Shift","Klavye düzenini değiştirir (açıksa)","Windows",locked:true,solo:0xA2),
            // Daha fazlası
            new WinShortcut("Esc","Geçerli işlemi iptal eder, pencereyi kapatır","Genel"),
            new WinShortcut("Menü","Sağ tık menüsünü açar","Genel"),
            new WinShortcut("Shift+F10","Seçili öğenin sağ tık menüsünü açar","Genel"),
            new WinShortcut("Caps Lock","Büyük harf kilidini açar / kapatır","Genel",locked:true,solo:0x14),
            new WinShortcut("F1","Yardımı açar","F tuşları"),
            new WinShortcut("F3","Arama (Dosya Gezgini ve tarayıcıda)","F tuşları"),
            new WinShortcut("F4","Adres çubuğunu açar (Dosya Gezgini)","F tuşları"),
            new WinShortcut("F6","Pencere bölümleri arasında geçer","F tuşları"),
            new WinShortcut("F7","Yazım denetimi (Word)","F tuşları"),
            new WinShortcut("F10","Menü çubuğunu seçer","F tuşları"),
            new WinShortcut("F12","Farklı kaydet (Office) / geliştirici araçları (tarayıcı)","F tuşları"),
            new WinShortcut("Ctrl+F4","Etkin belgeyi / sekmeyi kapatır","F tuşları"),
            new WinShortcut("Alt+Print Screen","Yalnız etkin pencerenin görüntüsünü panoya alır","Windows"),
            new WinShortcut("Ctrl+Esc","Başlat menüsünü açar","Windows"),
            new WinShortcut("Win+W","Pencere öğelerini (haber, hava durumu) açar","Windows"),
            new WinShortcut("Win+C","Copilot'u açar","Windows"),
            new WinShortcut("Win+U","Erişilebilirlik ayarlarını açar","Windows"),
            new WinShortcut("Win+O","Ekran döndürme kilidini açar / kapatır","Windows"),
            new WinShortcut("Win+F","Geri Bildirim Merkezi'ni açar","Windows"),
            new WinShortcut("Win+J","Windows ipuçlarına odaklanır","Windows"),
            new WinShortcut("Win+Home","Etkin pencere dışındakileri küçültür","Pencereler"),
            new WinShortcut("Win+Shift+M","Küçültülen pencereleri geri getirir","Pencereler"),
            new WinShortcut("Win+Shift+Yukarı","Pencereyi dikey olarak uzatır","Pencereler"),
            new WinShortcut("Win+Alt+D","Tarih ve saati gösterir","Windows"),
            new WinShortcut("Win+Alt+B","HDR'yi açar / kapatır","Windows"),
            new WinShortcut("Win+Ctrl+C","Renk filtrelerini açar / kapatır","Windows"),
            new WinShortcut("Win+Ctrl+Q","Hızlı Yardım'ı açar","Windows"),
            new WinShortcut("Win+Alt+Print Screen","Oyun penceresinin ekran görüntüsünü kaydeder","Windows"),
            new WinShortcut("Win+Print Screen","Ekran görüntüsünü Resimler\\Ekran Görüntüleri'ne kaydeder","Windows"),
            new WinShortcut("Win+Shift+R","Ekran kaydı (Ekran Alıntısı Aracı)","Windows"),
            new WinShortcut("Win+Ctrl+V","Ses çıkışı seçimini açar","Windows"),
            new WinShortcut("Ctrl+Alt+Tab","Açık pencereleri sabit listede gösterir","Windows"),
            new WinShortcut("Alt+Esc","Pencereler arasında açıldıkları sırayla geçer","Pencereler"),
            new WinShortcut("Alt+Boşluk","Pencere menüsünü açar (taşı, boyut, kapat)","Pencereler"),
            new WinShortcut("Win+2","Görev çubuğundaki 2. uygulamayı açar","Windows"),
            new WinShortcut("Win+3","Görev çubuğundaki 3. uygulamayı açar","Windows"),
            new WinShortcut("Win+Shift+1","Görev çubuğundaki 1. uygulamanın yeni penceresini açar","Windows"),
            new WinShortcut("Win+Ctrl+1","Görev çubuğundaki 1. uygulamanın son penceresine geçer","Windows"),
            new WinShortcut("Win+Alt+1","Görev çubuğundaki 1. uygulamanın atlama listesini açar","Windows"),
            new WinShortcut("Ctrl+Sol","İmleci önceki kelimenin başına taşır","Metin"),
            new WinShortcut("Ctrl+Sağ","İmleci sonraki kelimenin başına taşır","Metin"),
            new WinShortcut("Ctrl+Shift+Sol","Önceki kelimeyi seçer","Metin"),
            new WinShortcut("Ctrl+Shift+Sağ","Sonraki kelimeyi seçer","Metin"),
            new WinShortcut("Ctrl+Geri Sil","Önceki kelimeyi siler","Metin"),
            new WinShortcut("Ctrl+Delete","Sonraki kelimeyi siler","Metin"),
            new WinShortcut("Ctrl+Home","Belgenin başına gider","Metin"),
            new WinShortcut("Ctrl+End","Belgenin sonuna gider","Metin"),
            new WinShortcut("Shift+Home","Satır başına kadar seçer","Metin"),
            new WinShortcut("Shift+End","Satır sonuna kadar seçer","Metin"),
            new WinShortcut("Ctrl+B","Kalın","Metin"),
            new WinShortcut("Ctrl+I","İtalik","Metin"),
            new WinShortcut("Ctrl+U","Altı çizili","Metin"),
            new WinShortcut("Ctrl+K","Bağlantı ekler","Metin"),
            new WinShortcut("Ctrl+E","Ortalar (Word) / arama kutusu (Gezgin)","Metin"),
            new WinShortcut("Ctrl+Shift+V","Biçimsiz yapıştırır (çoğu uygulamada)","Metin"),
            new WinShortcut("Ctrl+O","Dosya açar","Genel"),
            new WinShortcut("Ctrl+R","Yeniler","Genel"),
            new WinShortcut("Ctrl++","Yakınlaştırır","Genel"),
            new WinShortcut("Ctrl+-","Uzaklaştırır","Genel"),
            new WinShortcut("Ctrl+0","Yakınlaştırmayı sıfırlar","Genel"),
            new WinShortcut("Alt+D","Adres çubuğunu seçer","Dosya Gezgini"),
            new WinShortcut("Alt+P","Önizleme bölmesini açar / kapatır","Dosya Gezgini"),
            new WinShortcut("Alt+Shift+P","Ayrıntılar bölmesini açar / kapatır","Dosya Gezgini"),
            new WinShortcut("Alt+Sağ","İleri gider","Dosya Gezgini"),
            new WinShortcut("Geri Sil","Önceki klasöre döner","Dosya Gezgini"),
            new WinShortcut("Ctrl+Shift+6","Ayrıntılar görünümüne geçer","Dosya Gezgini"),
            new WinShortcut("Ctrl+Shift+2","Büyük simgeler görünümüne geçer","Dosya Gezgini"),
            new WinShortcut("Delete","Seçili öğeyi geri dönüşüm kutusuna atar","Dosya Gezgini"),
            new WinShortcut("Sessiz","Sesi kapatır / açar","Medya"),
            new WinShortcut("Ses -","Sesi kısar","Medya"),
            new WinShortcut("Ses +","Sesi açar","Medya"),
            new WinShortcut("Oynat/Duraklat","Müziği / videoyu oynatır veya duraklatır","Medya"),
        };
    }
}
