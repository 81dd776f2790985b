/*
 * Translates user-interface text keys into the current language by looking them up in one fixed
 * table. Each key maps to a four-element array, and the language value is cast to an int and used
 * as the array index. T does all the translating: an unknown key comes back unchanged, and an
 * index outside the array or an empty entry falls back to position 0, which holds the English text
 * in every entry. HasKey and Keys only read the same table. The table is a private static field
 * that nothing in this class writes to after it is built.
 */
using System.Collections.Generic;

namespace DaltaRen.Desktop.Core
{
    /// <summary>
    /// Static holder for the translation table and its lookups, with no instance state. Every
    /// translated string shown in the interface is chosen by a key and a language value that
    /// callers pass on each call.
    /// </summary>
    public static class L10n
    {
        /// <summary>
        /// Returns the text for key in the given language. A missing key comes back as itself, so
        /// the interface shows the raw key instead of failing. A missing translation falls back to
        /// position 0. For example, T("cancel", (AppLanguage)2) yields "Annuler", and
        /// T("noSuchKey", any language) yields "noSuchKey". The result is a raw template:
        /// "trialDaysRemaining" still contains "{0}", because this method does no formatting.
        /// </summary>
        public static string T(string key, AppLanguage language)
        {
            // Lookup uses the dictionary's default string comparer, so keys are case-sensitive:
            // "OK" does not find "ok" and is returned unchanged. Dictionary.TryGetValue throws
            // ArgumentNullException for a null key, so a null key is not passed back like an
            // unknown one.
            if (!Values.TryGetValue(key, out string[] values)) return key;
            // The position in each array is the enum's numeric value, not its name. Reordering the
            // columns of the table or the members of AppLanguage would shift every translation to
            // another language.
            int index = (int)language;
            // Clamps values the arrays cannot hold to position 0 instead of throwing
            // IndexOutOfRangeException. Every entry has four elements, so values 0 to 3 select
            // directly. A cast such as (AppLanguage)7 or (AppLanguage)(-1) gives index 7 or -1 and
            // falls back to the English text.
            if (index < 0 || index >= values.Length) index = 0;
            // Indexing is safe at this point because the previous line keeps index in the range 0
            // to Length - 1, and every array in the table has at least one element.
            string result = values[index];
            // A null or empty cell for the chosen language is replaced by position 0, so a partly
            // filled row still shows text. Position 0 is returned as it is, with no further check,
            // so an empty first cell would make the result empty.
            return string.IsNullOrEmpty(result) ? values[0] : result;
        }

        /// <summary>
        /// Tells callers whether a key exists. T cannot answer that, because it returns the key
        /// itself on a miss, which looks the same as a translation that happens to equal its key.
        /// Uses the same case-sensitive comparison as T, and throws ArgumentNullException for a
        /// null key.
        /// </summary>
        public static bool HasKey(string key) => Values.ContainsKey(key);

        /// <summary>
        /// Exposes the dictionary's live key collection rather than a copy. Enumerating it lists
        /// every key defined in the table, in the dictionary's own enumeration order, and it cannot
        /// be used to add or remove keys. No code here changes the table, so enumeration does not
        /// meet a modified collection.
        /// </summary>
        public static IEnumerable<string> Keys => Values.Keys;

        /// <summary>
        /// The table from key to its translations, built once by the static initializer and never
        /// written to afterwards in this class. Each row lists the same text in four languages, and
        /// its column order must match the numeric values of AppLanguage that T indexes with.
        /// Because the rows use indexer syntax ["key"] = ..., a repeated key would silently
        /// overwrite the earlier row instead of throwing at startup, as an Add-style initializer
        /// would. Some rows share identical text under different keys, such as
        /// "chargingCoverageTarget" and "chargingCoverage". They can be changed separately, and
        /// each caller must use the key it means.
        /// </summary>
        private static readonly Dictionary<string, string[]> Values = new Dictionary<string, string[]>
        {
            ["appTitle"] = new[] { "DaltaRen – System Design Inputs", "DaltaRen – مدخلات تصميم النظام", "DaltaRen – Données de conception", "DaltaRen — Входные данные системы" },
            ["loadData"] = new[] { "Load Data", "بيانات الحمل", "Données de charge", "Данные нагрузки" },
            ["powerW"] = new[] { "Power (W)", "القدرة (W)", "Puissance (W)", "Мощность (Вт)" },
            ["usageHours"] = new[] { "Usage (Hours)", "ساعات الاستخدام", "Utilisation (heures)", "Время работы (часы)" },
            ["calculateEnergy"] = new[] { "Calculate Energy & System Voltage", "حساب الطاقة وجهد النظام", "Calculer l’énergie et la tension", "Рассчитать энергию и напряжение" },
            ["energyDemand"] = new[] { "Energy Demand", "الطاقة المطلوبة", "Besoin énergétique", "Потребность в энергии" },
            ["systemVoltage"] = new[] { "System Voltage", "جهد النظام", "Tension du système", "Напряжение системы" },
            ["inverterSpecifications"] = new[] { "Inverter Specifications", "مواصفات العاكس", "Caractéristiques de l’onduleur", "Характеристики инвертора" },
            ["inverterEfficiency"] = new[] { "Inverter Efficiency", "كفاءة العاكس", "Rendement de l’onduleur", "КПД инвертора" },
            ["pvdcMaximum"] = new[] { "PVDC Max", "أقصى PVDC", "PVDC max.", "Макс. PVDC" },
            ["pvdcMinimum"] = new[] { "PVDC Min", "أدنى PVDC", "PVDC min.", "Мин. PVDC" },
            ["batterySetup"] = new[] { "Battery Setup", "إعداد البطاريات", "Configuration des batteries", "Настройка аккумуляторов" },
            ["capacityAh"] = new[] { "Capacity (Ah)", "السعة (Ah)", "Capacité (Ah)", "Ёмкость (А·ч)" },
            ["voltageV"] = new[] { "Voltage (V)", "الجهد (V)", "Tension (V)", "Напряжение (В)" },
            ["efficiency"] = new[] { "Efficiency", "الكفاءة", "Rendement", "КПД" },
            ["batteryEfficiency"] = new[] { "Battery Efficiency", "كفاءة البطارية", "Rendement de la batterie", "КПД аккумулятора" },
            ["dodAvailable"] = new[] { "DOD Available", "DOD المتاح", "DOD disponible", "Доступный DOD" },
            ["solarPanels"] = new[] { "Solar Panels", "الألواح الشمسية", "Panneaux solaires", "Солнечные панели" },
            ["panelPmax"] = new[] { "Panel Pmax (W)", "قدرة اللوح Pmax (W)", "Pmax du panneau (W)", "Pmax панели (Вт)" },
            ["panelVmp"] = new[] { "Panel Vmp (V)", "جهد اللوح Vmp (V)", "Vmp du panneau (V)", "Vmp панели (В)" },
            ["environmentFactor"] = new[] { "Temperature/Environment Factor", "عامل الحرارة/البيئة", "Facteur température/environnement", "Температурный/экологический коэффициент" },
            ["environmentLosses"] = new[] { "Environmental Conditions & Losses", "الظروف البيئية والفواقد", "Conditions environnementales et pertes", "Условия окружающей среды и потери" },
            ["peakSunHours"] = new[] { "Peak Sun Hours", "ساعات ذروة الشمس", "Heures de soleil de pointe", "Пиковые солнечные часы" },
            ["electricalEfficiency"] = new[] { "Electrical Efficiency Factor", "معامل الكفاءة الكهربائية", "Facteur d’efficacité électrique", "Коэффициент электрической эффективности" },
            ["chargingCoverageTarget"] = new[] { "Charging Coverage Factor", "معامل تغطية الشحن", "Facteur de couverture de charge", "Коэффициент покрытия заряда" },
            ["calculations"] = new[] { "Calculations", "الحسابات", "Calculs", "Расчёты" },
            ["minimumRequirements"] = new[] { "Minimum Requirements", "الحد الأدنى", "Exigences minimales", "Минимальные требования" },
            ["maximumRequirements"] = new[] { "Maximum Requirements", "الحد الأعلى", "Exigences maximales", "Максимальные требования" },
            ["lowestCost"] = new[] { "Lowest Cost", "أقل كلفة", "Coût minimal", "Минимальная стоимость" },
            ["allResults"] = new[] { "All Results", "جميع النتائج", "Tous les résultats", "Все результаты" },
            ["printResults"] = new[] { "Export Results to PDF", "تصدير النتائج إلى PDF", "Exporter les résultats en PDF", "Экспорт результатов в PDF" },
            ["totalEnergyRequired"] = new[] { "Total Energy Required", "إجمالي الطاقة المطلوبة", "Énergie totale requise", "Общая требуемая энергия" },
            ["batteriesInSeries"] = new[] { "Batteries in Series", "البطاريات على التوالي", "Batteries en série", "Аккумуляторы последовательно" },
            ["parallelBatteryLines"] = new[] { "Parallel Battery Lines", "خطوط البطاريات على التوازي", "Lignes de batteries en parallèle", "Параллельные линии аккумуляторов" },
            ["totalBatteries"] = new[] { "Total Batteries", "إجمالي البطاريات", "Nombre total de batteries", "Всего аккумуляторов" },
            ["energyDrawn"] = new[] { "Usable Energy from Batteries", "الطاقة المتاحة من البطاريات", "Énergie utilisable des batteries", "Доступная энергия аккумуляторов" },
            ["energyDelivered"] = new[] { "Energy Delivered to Load", "الطاقة الواصلة للحمل", "Énergie fournie à la charge", "Энергия, поданная нагрузке" },
            ["loadCoverage"] = new[] { "Load Energy Coverage Factor", "معامل تغطية طاقة الحمل", "Facteur de couverture de la charge", "Коэффициент покрытия нагрузки" },
            ["panelsInSeries"] = new[] { "Panels in Series", "الألواح على التوالي", "Panneaux en série", "Панели последовательно" },
            ["parallelPanelLines"] = new[] { "Parallel Panel Lines", "خطوط الألواح على التوازي", "Lignes de panneaux en parallèle", "Параллельные линии панелей" },
            ["totalPanels"] = new[] { "Total Panels", "إجمالي الألواح", "Nombre total de panneaux", "Всего панелей" },
            ["harvestedEnergy"] = new[] { "Harvested Solar Energy", "الطاقة الشمسية المحصودة", "Énergie solaire récoltée", "Собранная солнечная энергия" },
            ["chargingCoverage"] = new[] { "Charging Coverage Factor", "معامل تغطية الشحن", "Facteur de couverture de charge", "Коэффициент покрытия заряда" },
            ["warning"] = new[] { "Warning", "تحذير", "Avertissement", "Предупреждение" },
            ["licenseChecking"] = new[] { "Checking the license…", "جارٍ التحقق من الترخيص…", "Vérification de la licence…", "Проверка лицензии…" },
            ["licenseTitle"] = new[] { "DaltaRen Activation", "تفعيل DaltaRen", "Activation de DaltaRen", "Активация DaltaRen" },
            ["activateProgram"] = new[] { "Activate the program", "تفعيل البرنامج", "Activer le programme", "Активировать программу" },
            ["activationKey"] = new[] { "Activation key", "مفتاح التفعيل", "Clé d’activation", "Ключ активации" },
            ["activationInstructions"] = new[] { "Enter the activation key obtained from the official DaltaRen email. It will be verified online and linked to this computer.", "أدخل مفتاح التفعيل الذي حصلت عليه من البريد الرسمي لـ DaltaRen. سيتحقق منه الخادم ويربطه بهذا الحاسوب.", "Saisissez la clé reçue de l’adresse officielle DaltaRen. Elle sera vérifiée en ligne et liée à cet ordinateur.", "Введите ключ, полученный с официальной почты DaltaRen. Он будет проверен онлайн и привязан к этому компьютеру." },
            ["activationEmailHint"] = new[] { "Need a key? Contact: licensing@keys.example", "تحتاج إلى مفتاح؟ تواصل عبر: licensing@keys.example", "Besoin d’une clé ? Contactez : licensing@keys.example", "Нужен ключ? Напишите: licensing@keys.example" },
            ["requestKeyByEmail"] = new[] { "Request a key by email", "طلب مفتاح عبر البريد", "Demander une clé par e-mail", "Запросить ключ по почте" },
            ["activateNow"] = new[] { "Activate now", "تفعيل الآن", "Activer maintenant", "Активировать" },
            ["activationWorking"] = new[] { "Contacting the secure activation server…", "جارٍ الاتصال بخادم التفعيل الآمن…", "Connexion au serveur d’activation sécurisé…", "Подключение к защищённому серверу активации…" },
            ["activationSuccess"] = new[] { "The program was activated successfully.", "تم تفعيل البرنامج بنجاح.", "Le programme a été activé.", "Программа успешно активирована." },
            ["activationInvalid"] = new[] { "The activation key is invalid.", "مفتاح التفعيل غير صحيح.", "La clé d’activation est invalide.", "Недействительный ключ активации." },
            ["activationUsed"] = new[] { "This key is already linked to another device.", "هذا المفتاح مرتبط مسبقًا بجهاز آخر.", "Cette clé est déjà liée à un autre appareil.", "Этот ключ уже привязан к другому устройству." },
            ["activationWrongEdition"] = new[] { "This key belongs to a different DaltaRen edition.", "هذا المفتاح مخصص لإصدار آخر من DaltaRen.", "Cette clé correspond à une autre édition de DaltaRen.", "Этот ключ предназначен для другой редакции DaltaRen." },
            ["activationOffline"] = new[] { "The activation server could not be reached. Check the Internet connection and try again.", "تعذر الوصول إلى خادم التفعيل. تحقق من اتصال الإنترنت وحاول مجددًا.", "Le serveur d’activation est inaccessible. Vérifiez Internet et réessayez.", "Сервер активации недоступен. Проверьте Интернет и повторите попытку." },
            ["activationServerError"] = new[] { "The activation service is temporarily unavailable. Try again later.", "خدمة التفعيل غير متاحة مؤقتًا. حاول لاحقًا.", "Le service d’activation est temporairement indisponible.", "Служба активации временно недоступна." },
            ["licenseExpired"] = new[] { "The trial period has ended. Enter an activation key to continue.", "انتهت الفترة التجريبية. أدخل مفتاح التفعيل للمتابعة.", "La période d’essai est terminée. Saisissez une clé pour continuer.", "Пробный период закончился. Введите ключ активации." },
            ["licenseTampered"] = new[] { "The local trial record or system clock is inconsistent. Online activation is required.", "بيانات التجربة المحلية أو ساعة النظام غير متسقة. يلزم التفعيل عبر الإنترنت.", "Les données d’essai locales ou l’horloge système sont incohérentes. Une activation en ligne est requise.", "Локальные данные пробного периода или системное время некорректны. Нужна онлайн-активация." },
            ["licenseRestoreOffline"] = new[] { "The previous activation could not be restored because the server is unreachable. Connect to the Internet and try again.", "تعذرت استعادة التفعيل السابق لأن الخادم غير متاح. اتصل بالإنترنت وحاول مجددًا.", "Impossible de restaurer l’activation précédente car le serveur est inaccessible.", "Не удалось восстановить активацию: сервер недоступен." },
            ["licenseOfflineGraceExpired"] = new[] { "The offline grace period has ended. Connect to the Internet to verify the license.", "انتهت مهلة العمل دون اتصال. اتصل بالإنترنت للتحقق من الترخيص.", "La période de grâce hors connexion est terminée. Connectez-vous pour vérifier la licence.", "Льготный период без сети закончился. Подключитесь для проверки лицензии." },
            ["licenseRevoked"] = new[] { "The stored license is no longer valid for this edition. Enter a valid activation key.", "الترخيص المحفوظ لم يعد صالحًا لهذا الإصدار. أدخل مفتاح تفعيل صالحًا.", "La licence enregistrée n’est plus valide pour cette édition.", "Сохранённая лицензия больше не действительна для этой редакции." },
            ["licenseAlreadyActivated"] = new[] { "This edition is already activated on this computer.", "هذا الإصدار مفعّل بالفعل على هذا الحاسوب.", "Cette édition est déjà activée sur cet ordinateur.", "Эта редакция уже активирована на данном компьютере." },
            ["trialDaysRemaining"] = new[] { "Trial: {0} day(s) remaining", "الفترة التجريبية: متبقي {0} يوم", "Essai : {0} jour(s) restant(s)", "Пробный период: осталось дней — {0}" },
            ["ok"] = new[] { "OK", "موافق", "OK", "ОК" },
            ["cancel"] = new[] { "Cancel", "إلغاء", "Annuler", "Отмена" },
            ["continue"] = new[] { "Continue", "متابعة", "Continuer", "Продолжить" },
            ["close"] = new[] { "Close", "إغلاق", "Fermer", "Закрыть" },
            ["change"] = new[] { "Change", "تغيير", "Modifier", "Изменить" },
            ["add"] = new[] { "Add", "إضافة", "Ajouter", "Добавить" },
            ["remove"] = new[] { "Remove", "إزالة", "Supprimer", "Удалить" },
            ["restoreDefaults"] = new[] { "Restore Defaults", "استعادة الافتراضي", "Restaurer les valeurs", "Восстановить значения" },
            ["required"] = new[] { "Required field", "هذا الحقل مطلوب", "Champ obligatoire", "Обязательное поле" },
            ["validNumber"] = new[] { "Enter a valid number", "أدخل رقمًا صحيحًا", "Saisissez un nombre valide", "Введите корректное число" },
            ["greaterThanZero"] = new[] { "Must be greater than 0", "يجب أن تكون القيمة أكبر من صفر", "Doit être supérieur à 0", "Значение должно быть больше 0" },
            ["betweenZeroAndOne"] = new[] { "Must be between 0 and 1", "يجب أن تكون القيمة بين 0 و1", "Doit être compris entre 0 et 1", "Значение должно быть от 0 до 1" },
            ["pvdcOrder"] = new[] { "PVDC Max must be greater than PVDC Min", "يجب أن يكون أقصى PVDC أكبر من أدنى PVDC", "PVDC max. doit dépasser PVDC min.", "Макс. PVDC должен превышать мин. PVDC" },
            ["batteryVoltageOptions"] = new[] { "Battery voltage must be 12, 24, or 48 V", "يجب أن يكون جهد البطارية 12 أو 24 أو 48 فولت", "La tension de batterie doit être 12, 24 ou 48 V", "Напряжение аккумулятора: 12, 24 или 48 В" },
            ["batteryVoltageSystem"] = new[] { "Battery voltage must not exceed system voltage", "يجب ألا يتجاوز جهد البطارية جهد النظام", "La tension de batterie ne doit pas dépasser celle du système", "Напряжение аккумулятора не должно превышать системное" },
            ["batteryVoltageDividesSystem"] = new[] { "Battery voltage must form the selected system voltage exactly", "يجب أن يكوّن جهد البطارية جهد النظام بصورة صحيحة", "La tension de batterie doit former exactement la tension système", "Напряжение батареи должно точно формировать системное напряжение" },
            ["chargingAtLeastOne"] = new[] { "Charging coverage must be at least 1", "يجب ألا يقل معامل تغطية الشحن عن 1", "La couverture de charge doit être au moins égale à 1", "Покрытие заряда должно быть не меньше 1" },
            ["enterAllValues"] = new[] { "Enter all required design values", "أدخل جميع قيم التصميم المطلوبة", "Saisissez toutes les données requises", "Введите все необходимые данные" },
            ["correctedPvdcEmpty"] = new[] { "The corrected PVDC interval is empty (1.2 × Min > 0.8 × Max)", "مجال PVDC المصحح فارغ (1.2 × الأدنى أكبر من 0.8 × الأقصى)", "La plage PVDC corrigée est vide (1,2 × min. > 0,8 × max.)", "Скорректированный диапазон PVDC пуст (1,2 × мин. > 0,8 × макс.)" },
            ["positiveSolarValues"] = new[] { "Check panel, sun-hours, and efficiency values", "تحقق من قيم اللوح وساعات الذروة والكفاءات", "Vérifiez le panneau, les heures solaires et les rendements", "Проверьте панель, солнечные часы и КПД" },
            ["positiveBaseValues"] = new[] { "Load, usage, energy, and system voltage must be greater than zero", "يجب أن تكون قيم الحمل والاستخدام والطاقة وجهد النظام أكبر من صفر", "La charge, l’utilisation, l’énergie et la tension doivent être positives", "Нагрузка, время, энергия и напряжение должны быть положительными" },
            ["checkEfficiencies"] = new[] { "Check efficiencies, electrical factor, and peak sun hours", "تحقق من الكفاءات والمعامل الكهربائي وساعات الذروة", "Vérifiez les rendements, le facteur électrique et les heures solaires", "Проверьте КПД, электрический коэффициент и солнечные часы" },
            ["installationNonNegative"] = new[] { "Installation cost cannot be negative", "لا يمكن أن تكون كلفة التركيب سالبة", "Le coût d’installation ne peut pas être négatif", "Стоимость монтажа не может быть отрицательной" },
            ["selectPanel"] = new[] { "Select at least one solar panel", "اختر نوعًا واحدًا من الألواح على الأقل", "Sélectionnez au moins un panneau", "Выберите хотя бы одну панель" },
            ["selectBattery"] = new[] { "Select at least one battery", "اختر نوعًا واحدًا من البطاريات على الأقل", "Sélectionnez au moins une batterie", "Выберите хотя бы один аккумулятор" },
            ["panelPriceVoltage"] = new[] { "Every selected panel needs a valid voltage and price", "أدخل جهدًا وسعرًا صحيحين لكل لوح محدد", "Chaque panneau sélectionné doit avoir une tension et un prix valides", "Для каждой панели укажите корректные напряжение и цену" },
            ["batteryDodRange"] = new[] { "Battery DOD must be greater than 0 and not greater than 1", "يجب أن تكون قيمة DOD أكبر من صفر ولا تتجاوز 1", "Le DOD doit être supérieur à 0 et ne pas dépasser 1", "DOD должен быть больше 0 и не больше 1" },
            ["batteryPrice"] = new[] { "Battery price must be greater than zero", "يجب أن يكون سعر البطارية أكبر من صفر", "Le prix de la batterie doit être positif", "Цена аккумулятора должна быть больше нуля" },
            ["loadCoverageRange"] = new[] { "Maximum load coverage must be greater than minimum coverage", "يجب أن يكون الحد الأعلى لتغطية الحمل أكبر من الحد الأدنى", "La couverture maximale doit dépasser la minimale", "Максимальное покрытие должно превышать минимальное" },
            ["positiveArea"] = new[] { "Available area and panel area must be greater than zero", "يجب أن تكون المساحة المتاحة ومساحة اللوح أكبر من صفر", "Les surfaces disponible et du panneau doivent être positives", "Доступная площадь и площадь панели должны быть положительными" },
            ["noResults"] = new[] { "There are no results within the selected options", "لا توجد نتائج ضمن الخيارات المحددة", "Aucun résultat ne correspond aux options", "Нет результатов для выбранных параметров" },
            ["methodologyTitle"] = new[] { "Calculation Methodology Notice", "تنبيه المنهجية الحسابية", "Avis sur la méthodologie de calcul", "Уведомление о методике расчёта" },
            ["methodologyMessage"] = new[] { "DaltaRen is based on energy and power balance principles and established solar-system design methods, with a calculation algorithm developed specifically for the app to determine and compare component sizes and configurations. Results are indicative and intended for preliminary estimation and selection. Their accuracy depends on correct inputs and their conformity with actual equipment specifications and site conditions. Installation, protection, and local code requirements must be verified before final design approval.", "يعتمد DaltaRen على مبادئ موازنة الطاقة والقدرة ومنهجيات تصميم المنظومات الشمسية المعروفة، مع خوارزمية حسابية مطورة خاصة بالتطبيق لتحديد أحجام وتكوينات مكونات النظام والمفاضلة بينها. النتائج استرشادية لأغراض التقدير والاختيار الأولي، وتعتمد دقتها على صحة المدخلات ومطابقتها للمواصفات الفعلية للمعدات وظروف الموقع. يجب التحقق من متطلبات التنفيذ والحماية والكود المحلي قبل اعتماد التصميم النهائي.", "DaltaRen repose sur les principes d’équilibre de l’énergie et de la puissance ainsi que sur les méthodes reconnues de conception des systèmes solaires, avec un algorithme développé pour déterminer et comparer les dimensions et configurations. Les résultats sont indicatifs et destinés à l’estimation préliminaire. Leur précision dépend des données saisies, des équipements et du site. Les exigences d’installation, de protection et du code local doivent être vérifiées avant l’approbation finale.", "DaltaRen основан на принципах баланса энергии и мощности и общепринятых методах проектирования солнечных систем. Специальный алгоритм определяет и сравнивает размеры и конфигурации компонентов. Результаты являются ориентировочными и предназначены для предварительной оценки. Их точность зависит от введённых данных, оборудования и условий объекта. Перед окончательным утверждением необходимо проверить требования к монтажу, защите и местным нормам." },
            ["doNotShowAgain"] = new[] { "I understand. Do not show this notice again.", "فهمت، لا تُظهر هذه الرسالة مرة أخرى", "J’ai compris. Ne plus afficher cet avis.", "Понятно. Больше не показывать это уведомление." },
            ["inverterHelpTitle"] = new[] { "Inverter Selection Advice", "نصيحة اختيار العاكس", "Conseil pour l’onduleur", "Совет по выбору инвертора" },
            ["inverterHelp"] = new[] { "It is recommended to choose an inverter so that the maximum simultaneous load does not exceed 70% of its continuous rated power. The minimum inverter power is calculated by dividing the maximum load by 0.70. Example: if the maximum load is 5,000 W, the required inverter power is approximately 7,143 W; therefore, choose an inverter rated at least 7.2 kW, preferably the next higher standard size, such as 7.5 kW. Also consider the surge power required by motor-driven appliances such as refrigerators, pumps, and air conditioners.", "يُوصى باختيار عاكس بحيث لا يتجاوز الحمل الأقصى المتزامن 70% من قدرته المستمرة الاسمية. تُحسب قدرة العاكس الدنيا بقسمة الحمل الأقصى على 0.70. مثال: إذا كان الحمل الأقصى 5000 واط، فإن قدرة العاكس المطلوبة تساوي تقريبًا 7143 واط؛ لذلك يُختار عاكس بقدرة 7.2 كيلوواط على الأقل، ويفضل أقرب سعة قياسية أعلى مثل 7.5 كيلوواط. يجب أيضًا مراعاة قدرة الإقلاع للأجهزة ذات المحركات، مثل الثلاجات والمضخات والمكيفات.", "Il est recommandé de choisir un onduleur de sorte que la charge simultanée maximale ne dépasse pas 70 % de sa puissance nominale continue. La puissance minimale de l’onduleur se calcule en divisant la charge maximale par 0,70. Exemple : si la charge maximale est de 5 000 W, la puissance requise de l’onduleur est d’environ 7 143 W ; choisissez donc un onduleur d’au moins 7,2 kW, de préférence la puissance normalisée immédiatement supérieure, par exemple 7,5 kW. Tenez également compte de la puissance de démarrage des appareils à moteur, tels que les réfrigérateurs, les pompes et les climatiseurs.", "Рекомендуется выбирать инвертор так, чтобы максимальная одновременная нагрузка не превышала 70 % его номинальной длительной мощности. Минимальная мощность инвертора рассчитывается делением максимальной нагрузки на 0,70. Например, при максимальной нагрузке 5 000 Вт требуемая мощность инвертора составляет примерно 7 143 Вт; поэтому следует выбрать инвертор мощностью не менее 7,2 кВт, предпочтительно ближайшего большего стандартного номинала, например 7,5 кВт. Также необходимо учитывать пусковую мощность приборов с электродвигателями, таких как холодильники, насосы и кондиционеры." },
            ["batteryHelpTitle"] = new[] { "Battery Selection Advice", "نصيحة اختيار البطارية", "Conseil pour les batteries", "Совет по аккумуляторам" },
            ["batteryHelp"] = new[] { "Enter the battery efficiency as specified by the manufacturer, and preferably choose a battery with an efficiency of at least 0.85. In this app, DOD represents the usable fraction of the battery's nominal capacity. A value of 0.50 is recommended for lead-acid batteries and a value from 0.80 to 0.90 for lithium batteries, without exceeding the limit permitted by the manufacturer and the battery management system (BMS). Entering a DOD value above the permitted limit may result in calculating fewer batteries than required and may shorten their service life.", "أدخل كفاءة البطارية وفقًا لبيانات الشركة المصنّعة، ويفضل اختيار بطارية بكفاءة لا تقل عن 0.85. في هذا البرنامج تمثل قيمة DOD الجزء المتاح للاستخدام من السعة الاسمية للبطارية. يُنصح باستخدام قيمة 0.50 لبطاريات الرصاص، وقيمة من 0.80 إلى 0.90 لبطاريات الليثيوم، بشرط عدم تجاوز القيمة التي تسمح بها الشركة المصنّعة ونظام إدارة البطارية BMS. قد يؤدي إدخال قيمة DOD أعلى من المسموح إلى حساب عدد بطاريات أقل من المطلوب وتقليل عمرها التشغيلي.", "Saisissez le rendement de la batterie conformément aux données du fabricant et privilégiez une batterie dont le rendement est d’au moins 0,85. Dans cette application, la valeur DOD représente la part utilisable de la capacité nominale de la batterie. Il est conseillé d’utiliser 0,50 pour les batteries au plomb et une valeur comprise entre 0,80 et 0,90 pour les batteries au lithium, sans dépasser la limite autorisée par le fabricant et le système de gestion de batterie BMS. Une valeur DOD supérieure à la limite autorisée peut conduire au calcul d’un nombre de batteries inférieur au besoin réel et réduire leur durée de vie.", "Введите КПД аккумулятора в соответствии с данными производителя; предпочтительно выбирать аккумулятор с КПД не ниже 0,85. В этой программе DOD обозначает долю номинальной ёмкости аккумулятора, доступную для использования. Рекомендуется использовать значение 0,50 для свинцово-кислотных аккумуляторов и 0,80–0,90 для литиевых, не превышая значение, разрешённое производителем и системой управления аккумулятором BMS. Ввод DOD выше допустимого может привести к расчёту меньшего количества аккумуляторов, чем требуется, и сократить срок их службы." },
            ["panelHelpTitle"] = new[] { "Solar Panel Advice", "نصيحة اختيار الألواح", "Conseil pour les panneaux", "Совет по солнечным панелям" },
            ["panelHelp"] = new[] { "Enter the panel's maximum rated power Pmax and its operating voltage at maximum power Vmp as stated in the manufacturer's datasheet. The app automatically calculates the number of panels connected in series so that the string voltage remains within the inverter's safe PVDC input range. To account for heat, dust, ageing, and weather conditions in preliminary calculations, use an environmental factor between 0.75 and 0.85, or a more accurate value when site and manufacturer data are available. Do not include wiring losses in this factor because they are entered separately in the electrical efficiency field.", "أدخل قدرة اللوح الاسمية القصوى Pmax وجهد التشغيل عند القدرة القصوى Vmp وفقًا لورقة بيانات الشركة المصنّعة. سيحسب البرنامج تلقائيًا عدد الألواح المتصلة على التوالي بحيث تبقى فولتية السلسلة ضمن المجال الآمن لمدخل PVDC الخاص بالعاكس. ولأخذ تأثير الحرارة والغبار والتقادم والظروف الجوية في الحسابات الأولية، يُنصح باستخدام عامل بيئي يتراوح بين 0.75 و0.85، أو استخدام قيمة أدق عند توفر بيانات الموقع والشركة المصنّعة. لا تُضمّن خسائر الأسلاك في هذا العامل؛ لأنها تُدخل بصورة مستقلة في خانة معامل الكفاءة الكهربائية.", "Saisissez la puissance nominale maximale du panneau Pmax et sa tension de fonctionnement au point de puissance maximale Vmp, conformément à la fiche technique du fabricant. L’application calcule automatiquement le nombre de panneaux raccordés en série afin que la tension de la chaîne reste dans la plage d’entrée PVDC sûre de l’onduleur. Pour tenir compte de la chaleur, de la poussière, du vieillissement et des conditions météorologiques dans les calculs préliminaires, utilisez un facteur environnemental compris entre 0,75 et 0,85, ou une valeur plus précise si les données du site et du fabricant sont disponibles. N’incluez pas les pertes de câblage dans ce facteur, car elles sont saisies séparément dans le champ du facteur d’efficacité électrique.", "Введите максимальную номинальную мощность панели Pmax и рабочее напряжение в точке максимальной мощности Vmp согласно техническому паспорту производителя. Приложение автоматически рассчитывает количество последовательно соединённых панелей, чтобы напряжение строки оставалось в безопасном диапазоне входа PVDC инвертора. Для предварительного учёта нагрева, пыли, старения и погодных условий используйте коэффициент окружающей среды от 0,75 до 0,85 либо более точное значение при наличии данных производителя и места установки. Не включайте потери в проводке в этот коэффициент, поскольку они вводятся отдельно в поле коэффициента электрической эффективности." },
            ["environmentHelpTitle"] = new[] { "Environment and Losses Advice", "نصيحة الظروف والفواقد", "Conseil environnement et pertes", "Совет по условиям и потерям" },
            ["environmentHelp"] = new[] { "Peak sun hours are the equivalent daily hours of solar irradiance at 1,000 W/m², not the actual number of daylight hours. The user should determine the appropriate peak sun hours for the installation area using reliable specialist sources. The electrical efficiency factor should preferably be at least 0.85; a value of 0.85 means electrical losses are 15%. The charging coverage factor is the ratio of net solar energy reaching the batteries to usable energy drawn from them, and it must be at least 1. Increasing the required limit increases the number of panels and the system cost.", "ساعات ذروة الشمس هي عدد الساعات اليومية المكافئة لإشعاع شمسي قدره 1000 واط/م²، وليست عدد ساعات سطوع الشمس الفعلية. يجب على المستخدم تحديد عدد ساعات الذروة المناسب لمنطقته بالاستعانة بالمواقع المتخصصة والموثوقة. يُنصح بألّا يقل معامل الكفاءة الكهربائية عن 0.85؛ فالقيمة 0.85 تعني أن الفواقد الكهربائية تساوي 15%. عامل تغطية الشحن هو نسبة الطاقة الشمسية الصافية الواصلة إلى البطاريات إلى الطاقة القابلة للسحب منها، ويجب ألّا يقل عن 1. تؤدي زيادة الحد المطلوب إلى زيادة عدد الألواح ورفع كلفة النظام.", "Les heures de soleil de pointe correspondent au nombre d’heures quotidiennes équivalentes à un rayonnement solaire de 1 000 W/m² ; elles ne représentent pas la durée réelle d’ensoleillement. L’utilisateur doit déterminer la valeur adaptée à la zone d’installation à l’aide de sources spécialisées fiables. Il est conseillé que le facteur d’efficacité électrique soit au moins égal à 0,85 ; une valeur de 0,85 correspond à des pertes électriques de 15 %. Le facteur de couverture de recharge est le rapport entre l’énergie solaire nette arrivant aux batteries et l’énergie utilisable qui en est prélevée ; il doit être au moins égal à 1. L’augmentation de la limite requise accroît le nombre de panneaux et le coût du système.", "Пиковые солнечные часы — это эквивалентное количество часов в сутки при солнечной облучённости 1 000 Вт/м², а не фактическая продолжительность светового дня. Пользователь должен определить подходящее значение для места установки по надёжным специализированным источникам. Коэффициент электрической эффективности рекомендуется задавать не ниже 0,85; значение 0,85 означает электрические потери 15 %. Коэффициент покрытия зарядной энергии — это отношение чистой солнечной энергии, поступающей к аккумуляторам, к используемой энергии, отбираемой от них; он должен быть не меньше 1. Увеличение требуемого предела повышает количество панелей и стоимость системы." },
            ["lowestCostTitle"] = new[] { "Lowest-Cost System", "النظام الأقل كلفة", "Système au coût minimal", "Система минимальной стоимости" },
            ["selectedCurrency"] = new[] { "Selected Currency", "العملة المحددة", "Devise sélectionnée", "Выбранная валюта" },
            ["currencySaved"] = new[] { "This selection is saved automatically.", "يُحفظ هذا الاختيار تلقائيًا.", "Ce choix est enregistré automatiquement.", "Этот выбор сохраняется автоматически." },
            ["requiredDesignData"] = new[] { "Required Design Data", "بيانات التصميم المطلوبة", "Données de conception requises", "Необходимые проектные данные" },
            ["availablePanels"] = new[] { "Available Solar Panels", "الألواح الشمسية المتاحة", "Panneaux disponibles", "Доступные панели" },
            ["availableBatteries"] = new[] { "Available Batteries", "البطاريات المتاحة", "Batteries disponibles", "Доступные аккумуляторы" },
            ["unitPrice"] = new[] { "Unit Price", "سعر الوحدة", "Prix unitaire", "Цена за единицу" },
            ["installationCost"] = new[] { "Installation Cost per Panel", "كلفة تركيب اللوح الواحد", "Coût d’installation par panneau", "Монтаж одной панели" },
            ["costControls"] = new[] { "Cost and Optimization Controls", "ضوابط الكلفة والتحسين", "Contrôles de coût et d’optimisation", "Настройки стоимости и оптимизации" },
            ["loadCoverageControl"] = new[] { "Load Energy Coverage Control", "ضبط تغطية طاقة الحمل", "Contrôle de couverture de charge", "Настройка покрытия нагрузки" },
            ["requireAtLeastOne"] = new[] { "Require coverage ≥ 1", "اشتراط تغطية ≥ 1", "Exiger une couverture ≥ 1", "Требовать покрытие ≥ 1" },
            ["specifiedRange"] = new[] { "Use a specified interval", "استخدام مجال محدد", "Utiliser un intervalle", "Использовать диапазон" },
            ["minimum"] = new[] { "Minimum", "الحد الأدنى", "Minimum", "Минимум" },
            ["maximum"] = new[] { "Maximum", "الحد الأعلى", "Maximum", "Максимум" },
            ["chargingControl"] = new[] { "Charging Coverage Control", "ضبط تغطية الشحن", "Contrôle de couverture de charge", "Настройка покрытия заряда" },
            ["customMinimum"] = new[] { "Use a custom minimum", "استخدام حد أدنى مخصص", "Utiliser un minimum personnalisé", "Задать собственный минимум" },
            ["availableArea"] = new[] { "Available Panel Area", "المساحة المتاحة للألواح", "Surface disponible", "Доступная площадь" },
            ["unlimitedArea"] = new[] { "Do not apply an area limit", "عدم تطبيق حد للمساحة", "Sans limite de surface", "Без ограничения площади" },
            ["limitedArea"] = new[] { "Apply an available-area limit", "تطبيق حد للمساحة المتاحة", "Appliquer une limite", "Ограничить площадь" },
            ["onePanelArea"] = new[] { "Area of One Panel (m²)", "مساحة اللوح الواحد (m²)", "Surface d’un panneau (m²)", "Площадь панели (м²)" },
            ["calculateLowestCost"] = new[] { "Calculate Lowest Cost", "حساب أقل كلفة", "Calculer le coût minimal", "Рассчитать минимальную стоимость" },
            ["financialSummary"] = new[] { "Financial Summary", "الملخص المالي", "Résumé financier", "Финансовая сводка" },
            ["minimumTotalCost"] = new[] { "Minimum Total Cost", "أقل كلفة كلية", "Coût total minimal", "Минимальная общая стоимость" },
            ["batteryConfiguration"] = new[] { "Battery Configuration", "تكوين البطاريات", "Configuration des batteries", "Конфигурация аккумуляторов" },
            ["panelConfiguration"] = new[] { "Solar Panel Configuration", "تكوين الألواح الشمسية", "Configuration des panneaux", "Конфигурация панелей" },
            ["batteryUnitPrice"] = new[] { "Battery Unit Price", "سعر البطارية الواحدة", "Prix unitaire de la batterie", "Цена аккумулятора" },
            ["panelUnitPrice"] = new[] { "Panel Unit Price", "سعر اللوح الواحد", "Prix unitaire du panneau", "Цена панели" },
            ["installationArea"] = new[] { "Installation Area", "مساحة التركيب", "Surface d’installation", "Площадь установки" },
            ["usedArea"] = new[] { "Used Area", "المساحة المستخدمة", "Surface utilisée", "Использованная площадь" },
            ["areaUtilization"] = new[] { "Area Utilization", "استغلال المساحة", "Utilisation de la surface", "Использование площади" },
            ["exportPDF"] = new[] { "Export Report to PDF", "تصدير التقرير إلى PDF", "Exporter le rapport PDF", "Экспортировать PDF" },
            ["creatingPDF"] = new[] { "Please wait… Creating the PDF report.", "الرجاء الانتظار… يجري إنشاء تقرير PDF.", "Veuillez patienter… Création du rapport PDF.", "Подождите… Создаётся PDF-отчёт." },
            ["searchCurrencies"] = new[] { "Search currencies", "البحث عن عملة", "Rechercher une devise", "Поиск валюты" },
            ["noCurrency"] = new[] { "No matching currency found", "لم يتم العثور على عملة مطابقة", "Aucune devise correspondante", "Подходящая валюта не найдена" },
            ["addCustomPanel"] = new[] { "Add Custom Panel", "إضافة لوح مخصص", "Ajouter un panneau", "Добавить панель" },
            ["addCustomBattery"] = new[] { "Add Custom Battery", "إضافة بطارية مخصصة", "Ajouter une batterie", "Добавить аккумулятор" }
        };
    }
}
